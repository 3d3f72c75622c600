// Stand-in for the PDF printer program (PDFCreator.exe) that HotFolder starts as
// PDFCreator.exe /PrintFile="<file>" /PrinterName="<printer>". It reads the printer program's
// settings through the stand-in library and, when the printer's profile auto-saves into a target
// directory, turns a .txt file into a one-page PDF there. Everything else makes it wait, as the
// real program waits for a print job or the user, until it is killed or 3 minutes have passed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using taldario.DataStorage.Storage;
using taldario.PDFCreator.Core.Settings;

namespace PDFCreatorStub
{
    internal static class Program
    {
        private const string REG_PATH_SETTINGS = @"Software\PDFCreator.net\Settings";
        private static readonly TimeSpan MaxWait = TimeSpan.FromMinutes(3);

        private static int Main(string[] args)
        {
            string printFile = GetSwitch(args, "PrintFile");
            string printerName = GetSwitch(args, "PrinterName");

            try
            {
                string targetDirectory = FindAutoSaveDirectory(printerName);
                if (!string.IsNullOrEmpty(printFile) && targetDirectory != null
                    && string.Equals(Path.GetExtension(printFile), ".txt", StringComparison.OrdinalIgnoreCase))
                {
                    Directory.CreateDirectory(targetDirectory);
                    string pdfFile = Path.Combine(targetDirectory, Path.GetFileNameWithoutExtension(printFile) + ".pdf");
                    string text = File.ReadAllText(printFile).Replace("\r\n", "\n").Replace('\r', '\n');
                    string[] lines = text.TrimEnd('\n').Split('\n');
                    File.WriteAllBytes(pdfFile, WritePdf(lines));
                    return 0;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PDFCreator stand-in: " + e.Message);
            }

            // Nothing to auto-save: wait like the real program does for the user.
            Console.Error.WriteLine("PDFCreator stand-in: waiting (file '{0}', printer '{1}')", printFile, printerName);
            Thread.Sleep(MaxWait);
            return 1;
        }

        /// <summary>
        /// Finds /Name=value or /Name="value" (case-insensitive name); null when missing.
        /// </summary>
        private static string GetSwitch(string[] args, string name)
        {
            string prefix = "/" + name + "=";
            foreach (string arg in args)
            {
                if (arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    string value = arg.Substring(prefix.Length);
                    if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the auto-save target directory of the profile mapped to the printer, or null when
        /// there is no mapping or profile, auto-save is off or the directory is empty.
        /// </summary>
        private static string FindAutoSaveDirectory(string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                return null;
            }

            var settings = new PdfCreatorSettings(new RegistryStorage(RegistryHive.CurrentUser, REG_PATH_SETTINGS));
            settings.LoadData("");

            PrinterMapping mapping = settings.ApplicationSettings.PrinterMappings
                .FirstOrDefault(x => string.Equals(x.PrinterName, printerName, StringComparison.OrdinalIgnoreCase));
            if (mapping == null || string.IsNullOrEmpty(mapping.ProfileGuid))
            {
                return null;
            }

            ConversionProfile profile = settings.ConversionProfiles.FirstOrDefault(x => x.Guid == mapping.ProfileGuid);
            if (profile == null || !profile.AutoSave.Enabled || string.IsNullOrEmpty(profile.AutoSave.TargetDirectory))
            {
                return null;
            }
            return profile.AutoSave.TargetDirectory;
        }

        /// <summary>
        /// Writes a plain PDF 1.4 file: one Letter page, Helvetica 11pt, one text line per line.
        /// </summary>
        private static byte[] WritePdf(string[] lines)
        {
            var content = new StringBuilder("BT\n/F1 11 Tf\n14 TL\n72 720 Td\n");
            foreach (string line in lines)
            {
                var text = new StringBuilder();
                foreach (char c in line.Replace("\t", "    "))
                {
                    if (c == '\\' || c == '(' || c == ')')
                    {
                        text.Append('\\');
                    }
                    text.Append(c < ' ' || c > '~' ? '?' : c);
                }
                content.Append("(").Append(text).Append(") Tj T*\n");
            }
            content.Append("ET\n");

            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "endstream"
            };

            // Only ASCII is written, so character offsets are byte offsets.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\n");
            pdf.Append("startxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
