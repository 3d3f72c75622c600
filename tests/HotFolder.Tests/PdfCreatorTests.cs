/*
 * Checks how PdfCreator reads the printer mappings and the spooler list prepared by
 * PdfCreatorSetup, covering both the warning text for each printer and the choice of default
 * printer.
 */
using System.IO;
using HotFolder.Settings;
using Microsoft.Win32;
using taldario.DataStorage.Storage;
using Xunit;

namespace HotFolder.Tests
{
    public class PdfCreatorTests
    {
        [Fact]
        public void PrinterWarningMessageTellsOfAMissingProfileOrAutoSave()
        {
            using (new PdfCreatorSetup())
            {
                var pdfCreator = new PdfCreator();

                // Unmapped has no mapping, Manual maps to the profile with auto-save False, and
                // PDFCreator maps to the auto-save profile, so only that printer gets an empty
                // warning.
                Assert.Equal("No profile is assigned to the selected printer!", pdfCreator.GetPrinterWarningMessage("Unmapped", TranslationUtil.Instance));
                Assert.Equal("The profile that is assigned to the selected printer does not use auto-save!", pdfCreator.GetPrinterWarningMessage("Manual", TranslationUtil.Instance));
                Assert.Equal("", pdfCreator.GetPrinterWarningMessage("PDFCreator", TranslationUtil.Instance));
            }
        }

        [Fact]
        public void DefaultPrinterComesFromTheSpooler()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var pdfCreator = new PdfCreator();
                // The spooler lists Unmapped first, yet the result comes back sorted, and Fax is
                // left out because its driver differs.
                Assert.Equal(new[] { "Manual", "PDFCreator", "Unmapped" }, pdfCreator.GetPDFCreatorPrinters());
                Assert.Equal("PDFCreator", pdfCreator.GetDefaultPrinter());

                // Freshly loaded settings are expected to take the spooler's default printer as
                // their DefaultPrinter.
                var settingsManager = new SettingsManager { Storage = new RegistryStorage(RegistryHive.CurrentUser, @"Software\PDFCreator.net\HotFolderTests") };
                settingsManager.LoadSettings();
                Assert.Equal("PDFCreator", settingsManager.Settings.GeneralSettings.DefaultPrinter);

                System.Environment.SetEnvironmentVariable("WINSPOOL_PRINTERS", "Zeta=PDFCreator;Fax=Fax Driver;Alpha=PDFCreator");
                // Neither printer is named PDFCreator here, so the expected pick is Alpha, first
                // alphabetically, even though Zeta comes first in the list.
                Assert.Equal("Alpha", pdfCreator.GetDefaultPrinter());

                System.Environment.SetEnvironmentVariable("WINSPOOL_PRINTERS", "");
                // An empty list leaves no printer to choose, so null is expected.
                Assert.Null(pdfCreator.GetDefaultPrinter());
            }
        }
    }
}
