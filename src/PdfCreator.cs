/*
 * Reads PDFCreator's install path and settings from the registry, answers questions about its
 * printer-to-profile mappings and auto-save profiles, and lists local printers that use the
 * PDFCreator driver. Settings and the install path are loaded lazily on first access and cached,
 * so Storage and Registry must be replaced before the first read of Settings or PdfCreatorPath.
 * Warning messages combine GetProfileGuid with HasAutosaveEnabled, and GetDefaultPrinter builds on
 * the printer list from the Win32 EnumPrinters wrapper.
 */
using System.Windows;
using Microsoft.Win32;
using taldario.DataStorage.Storage;
using taldario.PDFCreator.Core.Settings;
using SystemInterface.Microsoft.Win32;
using SystemWrapper.Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using System.ComponentModel;
namespace HotFolder
{
    public class PdfCreator
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; the lazy Storage getter opens PDFCreator's own settings
        /// here.
        /// </summary>
        private const string REG_PATH_SETTINGS = @"Software\PDFCreator.net\Settings";

        /* return by EnumPrinters if the buffer is not big enough */
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Win32 spooler call; with SetLastError the failure code can be read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnumPrinters(PrinterEnumFlags flags, string name, uint level,
            IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        /// <summary>
        /// Managed mirror of the level 2 printer record; field order and types must match the
        /// native layout, because records are read from the raw buffer at Marshal.SizeOf strides.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pServerName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPrinterName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pShareName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPortName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDriverName;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pComment;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pLocation;

            public IntPtr pDevMode;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pSepFile;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPrintProcessor;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDatatype;

            [MarshalAs(UnmanagedType.LPTStr)]
            public string pParameters;

            public IntPtr pSecurityDescriptor;

            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        [Flags]
        private enum PrinterEnumFlags
        {

            PRINTER_ENUM_DEFAULT = 0x00000001,

            PRINTER_ENUM_LOCAL = 0x00000002,

            PRINTER_ENUM_CONNECTIONS = 0x00000004,
            /// <summary>
            /// Shares the value 4 with PRINTER_ENUM_CONNECTIONS, so the two flags cannot be told
            /// apart.
            /// </summary>
            PRINTER_ENUM_FAVORITE = 0x00000004,

            PRINTER_ENUM_NAME = 0x00000008,

            PRINTER_ENUM_REMOTE = 0x00000010,

            PRINTER_ENUM_SHARED = 0x00000020,

            PRINTER_ENUM_NETWORK = 0x00000040,

            PRINTER_ENUM_EXPAND = 0x00004000,


            PRINTER_ENUM_CONTAINER = 0x00008000,

            PRINTER_ENUM_ICONMASK = 0x00ff0000,

            PRINTER_ENUM_ICON1 = 0x00010000,
            PRINTER_ENUM_ICON2 = 0x00020000,
            PRINTER_ENUM_ICON3 = 0x00040000,
            PRINTER_ENUM_ICON4 = 0x00080000,
            PRINTER_ENUM_ICON5 = 0x00100000,
            PRINTER_ENUM_ICON6 = 0x00200000,
            PRINTER_ENUM_ICON7 = 0x00400000,
            PRINTER_ENUM_ICON8 = 0x00800000,
            PRINTER_ENUM_HIDE = 0x01000000,
        }

        /// <summary>
        /// Defaults to the real registry; the Registry setter lets another IRegistry be used for
        /// the install-path lookup.
        /// </summary>
        private IRegistry _registry = new RegistryWrap();

        private string _pdfCreatorPath;
        private PdfCreatorSettings _settings;
        private IStorage _storage;

        public IStorage Storage
        {
            private get
            {
                // Created on first use, so an injected storage must be set before Settings is
                // first read.
                return _storage ?? (_storage = new RegistryStorage(RegistryHive.CurrentUser, REG_PATH_SETTINGS));
            }
            set { _storage = value; }
        }

        public IRegistry Registry
        {
            private get { return _registry; }
            set { _registry = value; }
        }

        public PdfCreatorSettings Settings
        {
            get
            {
                // Loaded once and cached; ReloadSettings or the setter replaces the cached object.
                return _settings ?? (_settings = LoadPdfCreatorSettings());
            }
            set
            {
                _settings = value;
            }
        }

        public string PdfCreatorPath
        {
            get
            {
                // A null result is not cached, so when PDFCreator is not installed every access
                // queries the registry again.
                return _pdfCreatorPath ?? (_pdfCreatorPath = GetPdfCreatorPath());
            }
        }

        private string GetPdfCreatorPath()
        {
            object applicationPathValue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\PDFCreator.net\Program", "ApplicationPath", null);
            if (applicationPathValue == null)
                return null;

            // Example: an ApplicationPath of C:\Tools\PDFCreator gives
            // C:\Tools\PDFCreator\PDFCreator.exe.
            return System.IO.Path.Combine(applicationPathValue.ToString(), "PDFCreator.exe");

        }

        public string GetAutosaveTargetDirectory(string profileGuid)
        {
            // Single throws when no profile or more than one profile has this GUID, so callers
            // must pass a GUID from an existing mapping.
            ConversionProfile hotFolderProfile = Settings.ConversionProfiles.Single(x => x.Guid.Equals(profileGuid));

            // An empty target directory is reported as null, the same as having no directory.
            if (!hotFolderProfile.AutoSave.TargetDirectory.Equals(""))
                return hotFolderProfile.AutoSave.TargetDirectory;

            return null;
        }

        public bool IsInstalled() {
            return PdfCreatorPath != null;
        }

        public bool HasAutosaveEnabled(string profileGuid)
        {
            // Throws like GetAutosaveTargetDirectory when the GUID does not match exactly one
            // profile.
            ConversionProfile hotFolderProfile = Settings.ConversionProfiles.Single(x => x.Guid.Equals(profileGuid));

            return hotFolderProfile.AutoSave.Enabled;
        }

        public string GetProfileGuid(string printerName)
        {
            // SingleOrDefault gives null for an unmapped printer but throws if the printer name is
            // mapped more than once; the match is exact and case-sensitive.
            PrinterMapping mapping = Settings.ApplicationSettings.PrinterMappings.SingleOrDefault(x => x.PrinterName.Equals(printerName));

            if (mapping == null)
                return null;

            // A mapping with an empty GUID counts as having no profile.
            if (!mapping.ProfileGuid.Equals(""))
                return mapping.ProfileGuid;

            return null;
        }

        /// <summary>
        /// Returns an empty string when the printer has a profile with auto-save enabled; otherwise
        /// returns the translated warning for the first check that fails, with the English text as
        /// fallback.
        /// </summary>
        public string GetPrinterWarningMessage(string printerName, ITranslationUtil translationUtil)
        {
            string profileGuid = GetProfileGuid(printerName);

            if (profileGuid == null)
                return translationUtil.GetTranslation("PdfCreator", "NoProfile", "No profile is assigned to the selected printer!");

            if (!HasAutosaveEnabled(profileGuid))
                return translationUtil.GetTranslation("PdfCreator", "NoAutosave", "The profile that is assigned to the selected printer does not use auto-save!");

            return "";
        }

        private PdfCreatorSettings LoadPdfCreatorSettings()
        {
            var settings = new PdfCreatorSettings(Storage);

            // An empty key loads the data from the root of the storage path.
            settings.LoadData("");

            return settings;
        }

        public virtual void ReloadSettings()
        {
            Settings = LoadPdfCreatorSettings();
        }

        /// <summary>
        /// Prefers a printer named exactly PDFCreator, otherwise the alphabetically first
        /// PDFCreator printer; null if there are none. Example: ["Beta", "Alpha"] gives "Alpha",
        /// while ["Alpha", "PDFCreator"] gives "PDFCreator".
        /// </summary>
        public string GetDefaultPrinter()
        {
            var printers = GetPDFCreatorPrinters().ToList();

            if (printers.Any(x => x.Equals("PDFCreator")))
            {
                return "PDFCreator";
            }

            return printers.FirstOrDefault();
        }

        public virtual ICollection<string> GetPDFCreatorPrinters()
        {
            var localPrinters = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL);
            var printers = new List<string>();

            foreach (var printerInfo2 in localPrinters)
            {
                // Only printers whose driver name is exactly PDFCreator are kept, whatever the
                // printer itself is named.
                if (printerInfo2.pDriverName.Equals("PDFCreator"))
                {
                    printers.Add(printerInfo2.pPrinterName);
                }
            }

            // Sorting fixes the order that GetDefaultPrinter relies on for its fallback choice.
            printers.Sort();
            return printers;
        }

        private static IEnumerable<PRINTER_INFO_2> EnumPrinters(PrinterEnumFlags flags)
        {
            /* We call it once with pPrinterEnum NULL to let it tell us how big the array must be */
            uint cbNeeded = 0;
            uint cReturned = 0;
            // Success with a zero-sized buffer means there is nothing to return, so an empty array
            // is given back.
            if (EnumPrinters(flags, null, 2, IntPtr.Zero, 0, ref cbNeeded, ref cReturned))
            {
                return new PRINTER_INFO_2[0];
            }
            var lastWin32Error = Marshal.GetLastWin32Error();
            // Any error other than insufficient buffer falls through to the exception below.
            if (lastWin32Error == ERROR_INSUFFICIENT_BUFFER)
            {
                // cbNeeded now holds the byte count reported by the first call.
                var pAddr = Marshal.AllocHGlobal((int)cbNeeded);
                if (EnumPrinters(flags, null, 2, pAddr, cbNeeded, ref cbNeeded, ref cReturned))
                {
                    // Note that if you have a large number of printers installed, this will
                    // take a long time, but the most you can specify is a Level 2, and this
                    // requires the extra information.
                    var printers = new PRINTER_INFO_2[cReturned];
                    // The records lie back to back at the start of the buffer, so each one is read
                    // at the previous offset plus the struct size; their strings point elsewhere
                    // in the same buffer and are copied during marshalling, before the buffer is
                    // freed.
                    var offset = (long)pAddr;
                    var type = typeof(PRINTER_INFO_2);
                    var increment = Marshal.SizeOf(type);

                    for (var i = 0; i < cReturned; i++)
                    {
                        printers[i] = (PRINTER_INFO_2)Marshal.PtrToStructure(new IntPtr(offset), type);
                        offset += increment;
                    }
                    Marshal.FreeHGlobal(pAddr);

                    return printers;
                }
                // The error code is read before the buffer is freed so the exception reports the
                // failed call.
                lastWin32Error = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(pAddr);
            }

            throw new Win32Exception(lastWin32Error);
        }
    }
}
