/*
 * Prepares the registry, the printer list and temporary folders that the HotFolder tests run
 * against, and undoes all of it when disposed. The constructor writes two conversion profiles and
 * maps printers to them, so each printer shows a different case: a mapped printer with auto-save
 * on, a mapped printer with auto-save off, and a printer with no mapping. The assembly attribute
 * turns off parallel test runs because every test shares these registry keys and the process-wide
 * environment variable. WaitFor is a polling helper for conditions that come true with a delay.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using taldario.DataStorage;
using taldario.DataStorage.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotFolder.Tests
{
    /// <summary>
    /// Registers the stand-in PDF printer program (beside the tests) as the registry names it,
    /// gives it the printers "PDFCreator" (auto-save into AutoSaveFolder), "Manual" (auto-save off)
    /// and "Unmapped" (no profile), lists them in the spooler, and gives each test its own folders.
    /// Everything is removed again on Dispose.
    /// </summary>
    public sealed class PdfCreatorSetup : IDisposable
    {
        /// <summary>
        /// HKLM key where the program's install path is written.
        /// </summary>
        private const string ProgramKey = @"SOFTWARE\PDFCreator.net";
        /// <summary>
        /// HKCU root for the settings; Dispose deletes this whole tree, including the
        /// HotFolderTests subkey that the settings tests write under it.
        /// </summary>
        private const string SettingsKey = @"Software\PDFCreator.net";

        public PdfCreatorSetup()
        {
            // A fresh GUID per instance gives every test its own temp root, so leftover files from
            // one test cannot affect another.
            Root = Path.Combine(Path.GetTempPath(), "HotFolderTests", Guid.NewGuid().ToString());
            AutoSaveFolder = Folder("AutoSave");
            // Each entry is printer=driver; Fax uses another driver, so the tests can check that
            // only printers using the PDFCreator driver are listed.
            Environment.SetEnvironmentVariable("WINSPOOL_PRINTERS", "Unmapped=PDFCreator;PDFCreator=PDFCreator;Manual=PDFCreator;Fax=Fax Driver");

            using (var key = Registry.LocalMachine.CreateSubKey(ProgramKey + @"\Program"))
            {
                key.SetValue("ApplicationPath", AppDomain.CurrentDomain.BaseDirectory);
            }

            // Profile 0 ("auto") saves automatically and profile 1 ("manual") does not; the
            // mappings tie PDFCreator to auto and Manual to manual, and leave Unmapped with no
            // entry.
            var data = Data.CreateDataStorage();
            data.SetValue(@"ConversionProfiles\numClasses", "2");
            data.SetValue(@"ConversionProfiles\0\Guid", "auto");
            data.SetValue(@"ConversionProfiles\0\AutoSave\Enabled", "True");
            data.SetValue(@"ConversionProfiles\0\AutoSave\TargetDirectory", AutoSaveFolder);
            data.SetValue(@"ConversionProfiles\1\Guid", "manual");
            data.SetValue(@"ConversionProfiles\1\AutoSave\Enabled", "False");
            data.SetValue(@"ConversionProfiles\1\AutoSave\TargetDirectory", AutoSaveFolder);
            data.SetValue(@"ApplicationSettings\PrinterMappings\numClasses", "2");
            data.SetValue(@"ApplicationSettings\PrinterMappings\0\PrinterName", "PDFCreator");
            data.SetValue(@"ApplicationSettings\PrinterMappings\0\ProfileGuid", "auto");
            data.SetValue(@"ApplicationSettings\PrinterMappings\1\PrinterName", "Manual");
            data.SetValue(@"ApplicationSettings\PrinterMappings\1\ProfileGuid", "manual");
            var storage = new RegistryStorage(RegistryHive.CurrentUser, SettingsKey + @"\Settings");
            storage.SetData(data);
            storage.WriteData("");
        }

        public string Root { get; private set; }
        public string AutoSaveFolder { get; private set; }

        /// <summary>
        /// A new folder under this test's own root.
        /// </summary>
        public string Folder(string name)
        {
            // CreateDirectory also succeeds when the folder already exists, so asking twice for
            // the same name returns the same path.
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls at most 300 times, 100 ms apart (about 30 s), then asserts once more, so a
            // condition still false fails the test.
            for (var i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Passing false means no exception is thrown when a key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(ProgramKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            Environment.SetEnvironmentVariable("WINSPOOL_PRINTERS", null);
            Directory.Delete(Root, true);
        }
    }
}
