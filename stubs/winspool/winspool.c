/*
 * Stand-in for the Windows print spooler's EnumPrinters (winspool.drv), for running HotFolder
 * under Mono on Linux. Only level 2 (PRINTER_INFO_2) is supported. The printers are read from
 * the environment variable WINSPOOL_PRINTERS, format "name=driver;name=driver" (unset or empty:
 * no printers). Strings are UTF-8 char*, as Mono marshals them; failures are reported through
 * errno, which Mono hands out as the last Win32 error.
 */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124

typedef struct
{
    char *pServerName;
    char *pPrinterName;
    char *pShareName;
    char *pPortName;
    char *pDriverName;
    char *pComment;
    char *pLocation;
    void *pDevMode;
    char *pSepFile;
    char *pPrintProcessor;
    char *pDatatype;
    char *pParameters;
    void *pSecurityDescriptor;
    uint32_t Attributes;
    uint32_t Priority;
    uint32_t DefaultPriority;
    uint32_t StartTime;
    uint32_t UntilTime;
    uint32_t Status;
    uint32_t cJobs;
    uint32_t AveragePPM;
} PRINTER_INFO_2;

_Static_assert(sizeof(void *) != 8 || sizeof(PRINTER_INFO_2) == 136, "PRINTER_INFO_2 must be 136 bytes on 64-bit");

typedef struct
{
    const char *name;
    size_t nameLen;
    const char *driver;
    size_t driverLen;
} printer_entry;

/* Splits spec into entries; returns how many there are. With entries NULL it only counts. */
static unsigned parse_printers(const char *spec, printer_entry *entries)
{
    unsigned count = 0;
    const char *p = spec;

    while (p != NULL && *p != '\0')
    {
        const char *end = strchr(p, ';');
        size_t len = end != NULL ? (size_t)(end - p) : strlen(p);
        const char *eq = memchr(p, '=', len);
        size_t nameLen = eq != NULL ? (size_t)(eq - p) : len;

        if (nameLen > 0)
        {
            if (entries != NULL)
            {
                entries[count].name = p;
                entries[count].nameLen = nameLen;
                entries[count].driver = eq != NULL ? eq + 1 : p + len;
                entries[count].driverLen = eq != NULL ? len - nameLen - 1 : 0;
            }
            count++;
        }
        p = end != NULL ? end + 1 : NULL;
    }
    return count;
}

static char *copy_string(unsigned char **pos, const char *s, size_t len)
{
    char *dst = (char *)*pos;
    memcpy(dst, s, len);
    dst[len] = '\0';
    *pos += len + 1;
    return dst;
}

int EnumPrinters(unsigned flags, const char *name, unsigned level, unsigned char *buf,
                 unsigned cbBuf, unsigned *pcbNeeded, unsigned *pcReturned)
{
    const char *spec = getenv("WINSPOOL_PRINTERS");
    unsigned count, i;
    size_t needed;
    printer_entry *entries;
    unsigned char *pos;
    char *empty;

    (void)flags;
    (void)name;

    if (level != 2)
    {
        errno = ERROR_INVALID_LEVEL;
        return 0;
    }

    count = parse_printers(spec, NULL);
    if (count == 0)
    {
        *pcbNeeded = 0;
        *pcReturned = 0;
        return 1;
    }

    entries = calloc(count, sizeof(printer_entry));
    if (entries == NULL)
    {
        errno = ENOMEM;
        return 0;
    }
    parse_printers(spec, entries);

    /* The structs back to back, then each printer's name and driver, then one shared "". */
    needed = count * sizeof(PRINTER_INFO_2) + 1;
    for (i = 0; i < count; i++)
    {
        needed += entries[i].nameLen + 1 + entries[i].driverLen + 1;
    }

    if (buf == NULL || cbBuf < needed)
    {
        free(entries);
        *pcbNeeded = (unsigned)needed;
        *pcReturned = 0;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }

    memset(buf, 0, needed);
    pos = buf + count * sizeof(PRINTER_INFO_2);
    empty = copy_string(&pos, "", 0);
    for (i = 0; i < count; i++)
    {
        PRINTER_INFO_2 info;

        memset(&info, 0, sizeof(info));
        info.pServerName = empty;
        info.pPrinterName = copy_string(&pos, entries[i].name, entries[i].nameLen);
        info.pShareName = empty;
        info.pPortName = empty;
        info.pDriverName = copy_string(&pos, entries[i].driver, entries[i].driverLen);
        info.pComment = empty;
        info.pLocation = empty;
        info.pSepFile = empty;
        info.pPrintProcessor = empty;
        info.pDatatype = empty;
        info.pParameters = empty;
        info.Priority = 1;
        info.DefaultPriority = 1;
        memcpy(buf + i * sizeof(PRINTER_INFO_2), &info, sizeof(info));
    }
    free(entries);

    *pcbNeeded = (unsigned)needed;
    *pcReturned = count;
    return 1;
}
