/*
 * Loads and saves the HotFolder application settings in its own HKEY_CURRENT_USER registry key and
 * applies side effects when they change. LoadSettings must run first, because SaveSettings and
 * HasHotFolderConfigurations read the current Settings. Saving compares the new settings with the
 * current ones: a changed StartWithWindows flag adds or removes a Run-key entry, and folders added
 * or removed by path get or lose a desktop.ini icon. File, path, directory and registry access
 * goes through wrapper interfaces, so every dependency can be replaced through its property.
 */
using System.Linq;
using taldario.DataStorage.Storage;
using taldario.PDFCreator.Core.Settings;
using SystemInterface.IO;
using SystemInterface.Microsoft.Win32;
using SystemWrapper.IO;
using SystemWrapper.Microsoft.Win32;
using HotFolder.Wrapper;
using HotFolder.Settings;

namespace HotFolder
{
    public class SettingsManager
    {
        private const string SettingsRegPath = @"Software\HotFolder\Settings";

        public SettingsManager()
        {
            Path = new PathWrap();
            Directory = new DirectoryWrap();
            Registry = new RegistryWrap();
            File = new FileWrap();
            AssemblyWrapper = new AssemblyWrapper();
            PdfCreator = new PdfCreator();

            var registryStorage = new RegistryStorage(Microsoft.Win32.RegistryHive.CurrentUser, SettingsRegPath);
            registryStorage.ClearOnWrite = true;
            Storage = registryStorage;
        }

        public Settings.Settings Settings { get; set; }

        public IStorage Storage { get; set; }

        public IPath Path { get; set; }

        public IDirectory Directory { get; set; }

        public IRegistry Registry { get; set; }

        public IFile File { get; set; }

        public AssemblyWrapper AssemblyWrapper { get; set; }

        public PdfCreator PdfCreator { get; set; }

        public void LoadSettings()
        {
            Settings = new Settings.Settings(Storage);
            Settings.LoadData("");
            // Fills in a default printer only when none is stored, using an empty string when no
            // PDFCreator printer exists.
            FindDefaultPrinterIfNotSet();
        }

        private void FindDefaultPrinterIfNotSet()
        {
            if (string.IsNullOrEmpty(Settings.GeneralSettings.DefaultPrinter))
            {
                Settings.GeneralSettings.DefaultPrinter = PdfCreator.GetDefaultPrinter() ?? "";
            }
        }

        public void SaveSettings(Settings.Settings newSettings)
        {
            // The Run key is only touched when the flag actually changes.
            if (newSettings.GeneralSettings.StartWithWindows != Settings.GeneralSettings.StartWithWindows)
            {
                if (newSettings.GeneralSettings.StartWithWindows)
                {
                    AddHotFolderToStartup();
                }
                else
                {
                    RemoveHotFolderFromStartup();
                }
            }

            // Both icon passes diff the new settings against the current ones, so they must run
            // before Settings is replaced. Example: old folders {A, B} and new folders {B, C}
            // remove the icon from A, add one to C and leave B alone.
            RemoveIconsFromOldHotFolders(newSettings);
            AddIconsToNewHotFolders(newSettings);

            Settings = newSettings;
            Settings.SaveData("");
        }

        private void AddIconsToNewHotFolders(Settings.Settings newSettings)
        {
            foreach (var hotFolderConfig in newSettings.HotFolderConfigs)
            {

                // Paths are compared with ordinary string equality, so a change in letter case
                // counts as a removed folder and a new one.
                if (!Settings.HotFolderConfigs.Any(config => config.HotFolderPath.Equals(hotFolderConfig.HotFolderPath)))
                {
                    CreateDesktopIni(hotFolderConfig.HotFolderPath);
                }
            }
        }

        private void RemoveIconsFromOldHotFolders(Settings.Settings newSettings)
        {
            foreach (var hotFolderConfig in Settings.HotFolderConfigs)
            {
                if (!newSettings.HotFolderConfigs.Any(config => config.HotFolderPath.Equals(hotFolderConfig.HotFolderPath)))
                {
                    var desktopIniPath = Path.Combine(hotFolderConfig.HotFolderPath, "desktop.ini");
                    if (File.Exists(desktopIniPath))
                        File.Delete(desktopIniPath);
                    // Clears the System attribute that CreateDesktopIni set on the folder.
                    if (Directory.Exists(hotFolderConfig.HotFolderPath))
                        File.SetAttributes(hotFolderConfig.HotFolderPath, File.GetAttributes(hotFolderConfig.HotFolderPath) & ~System.IO.FileAttributes.System);
                }
            }
        }

        private void RemoveHotFolderFromStartup()
        {
            var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (key != null)
            {
                // Passing false means a missing value is not an error.
                key.DeleteValue("HotFolder", false);
                key.Close();
            }
        }

        private void AddHotFolderToStartup()
        {
            var programFolder = AssemblyWrapper.GetExecutingAssemblyLocation();
            var exePath = Path.Combine(programFolder, "HotFolder.exe");

            var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (key != null)
            {
                // The -autoStart argument is appended to the executable path in the Run value.
                key.SetValue("HotFolder", exePath + " -autoStart");
                key.Close();
            }
        }

        private void CreateDesktopIni(string hotFolderPath)
        {
            var desktopIniPath = Path.Combine(hotFolderPath, "desktop.ini");
            if (File.Exists(desktopIniPath))
                return;

            // Explorer only applies desktop.ini customisation to folders marked System or
            // ReadOnly, so the folder is marked System first.
            File.SetAttributes(hotFolderPath, File.GetAttributes(hotFolderPath) | System.IO.FileAttributes.System);

            var currentPath = AssemblyWrapper.GetExecutingAssemblyLocation();
            var iconPath = Path.Combine(currentPath, "HotFolder.exe");

            // Uses the first icon in the HotFolder executable as the folder icon.
            string[] lines = {"[.ShellClassInfo]",
                              "IconFile=" + iconPath,
                              "IconIndex=0",
                              "InfoTip=This is a HotFolder!",
                              "ConfirmFileOp=1"};

            File.WriteAllLines(desktopIniPath, lines);
            // Hides the written desktop.ini while keeping its other attributes.
            File.SetAttributes(desktopIniPath, File.GetAttributes(desktopIniPath) | System.IO.FileAttributes.Hidden);
        }

        public bool HasHotFolderConfigurations()
        {
            return Settings.HotFolderConfigs.Any();
        }
    }
}
