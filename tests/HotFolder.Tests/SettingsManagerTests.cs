/*
 * Round-trips HotFolder settings through registry storage and checks what saving does outside the
 * registry. Every load goes through a new SettingsManager, so the test sees only what was actually
 * written. Besides the values themselves, saving is expected to add or remove the autostart Run
 * value and a desktop.ini in each hot folder.
 */
using System;
using System.IO;
using System.Linq;
using HotFolder.Settings;
using Microsoft.Win32;
using taldario.DataStorage.Storage;
using Xunit;

namespace HotFolder.Tests
{
    public class SettingsManagerTests
    {
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Builds a new manager and loads from the registry, so nothing cached from an earlier save
        /// can hide a write that failed.
        /// </summary>
        private static SettingsManager NewSettingsManager()
        {
            var settingsManager = new SettingsManager
            {
                Storage = new RegistryStorage(RegistryHive.CurrentUser, @"Software\PDFCreator.net\HotFolderTests") { ClearOnWrite = true }
            };
            settingsManager.LoadSettings();
            return settingsManager;
        }

        [Fact]
        public void SavedSettingsAreLoadedBackFromTheRegistry()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var settingsManager = NewSettingsManager();
                // Edits go to a copy, so the manager's own settings stay untouched until
                // SaveSettings.
                var settings = settingsManager.Settings.Copy();
                settings.GeneralSettings.DefaultPrinter = "Manual";
                settings.GeneralSettings.LoggingLevel = LoggingLevel.Warn;
                settings.HotFolderConfigs.Add(new HotFolderConfig { Name = "Scans", HotFolderPath = setup.Folder("Scans"), DestinationPath = @"C:\Done\Scans", UseCustomPrinter = true, CustomPrinter = "PDFCreator" });
                // The newline in DestinationPath checks that such characters survive being stored
                // and read back.
                settings.HotFolderConfigs.Add(new HotFolderConfig { Name = "Faxes", HotFolderPath = setup.Folder("Faxes"), DestinationPath = "line\nbreak", UseUnprintableFolder = true, UnprintableFilesPath = "Rejected" });
                settingsManager.SaveSettings(settings);

                var loaded = NewSettingsManager().Settings;
                // Relies on the settings type comparing by value, since the loaded object is a
                // different instance.
                Assert.Equal(settings, loaded);
                Assert.Equal(LoggingLevel.Warn, loaded.GeneralSettings.LoggingLevel);
                Assert.Equal("line\nbreak", loaded.HotFolderConfigs[1].DestinationPath);

                // Two configs are saved and then one; the reload must show only Faxes, so the
                // earlier second entry must not remain in the registry.
                var fewer = loaded.Copy();
                fewer.HotFolderConfigs.RemoveAt(0);
                settingsManager.SaveSettings(fewer);
                Assert.Equal(new[] { "Faxes" }, NewSettingsManager().Settings.HotFolderConfigs.Select(c => c.Name));
            }
        }

        [Fact]
        public void SavingSetsTheRunValueAndTheDesktopIni()
        {
            using (var setup = new PdfCreatorSetup())
            using (Registry.CurrentUser.CreateSubKey(RunKey))
            {
                var settingsManager = NewSettingsManager();
                var hotFolder = setup.Folder("Hot");
                var settings = settingsManager.Settings.Copy();
                settings.GeneralSettings.StartWithWindows = true;
                settings.HotFolderConfigs.Add(new HotFolderConfig { Name = "Hot", HotFolderPath = hotFolder });
                settingsManager.SaveSettings(settings);

                var exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HotFolder.exe");
                // The Run value is the exe path followed by " -autoStart", with no quotes.
                Assert.Equal(exePath + " -autoStart", Registry.GetValue(@"HKEY_CURRENT_USER\" + RunKey, "HotFolder", null));
                Assert.Contains("IconFile=" + exePath, File.ReadAllLines(Path.Combine(hotFolder, "desktop.ini")));

                // Turning autostart off and removing every config should remove both the Run value
                // and the desktop.ini that was written into the former hot folder.
                settings = settingsManager.Settings.Copy();
                settings.GeneralSettings.StartWithWindows = false;
                settings.HotFolderConfigs.Clear();
                settingsManager.SaveSettings(settings);

                Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\" + RunKey, "HotFolder", null));
                Assert.False(File.Exists(Path.Combine(hotFolder, "desktop.ini")));
            }
        }
    }
}
