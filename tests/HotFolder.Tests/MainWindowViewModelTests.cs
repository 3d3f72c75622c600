/*
 * Tests how MainWindowViewModel builds its hot folders from settings and how its start and stop
 * commands run them. SettingsWith gives settings with a default printer named "Manual" and the
 * given folder configs in order. The first test catches the printer program's start through
 * FailingProcessFactory to read its path and arguments; the others drop .xyz files and wait, using
 * the unprintable folder to show whether a hot folder is watching.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using HotFolder.Settings;
using HotFolder.ViewModels;
using Xunit;

namespace HotFolder.Tests
{
    public class MainWindowViewModelTests
    {
        private static Settings.Settings SettingsWith(params HotFolderConfig[] configs)
        {
            var settings = new Settings.Settings(null);
            // A folder that does not use a custom printer prints to this default, as the second
            // config in the first test shows.
            settings.GeneralSettings.DefaultPrinter = "Manual";
            foreach (var config in configs)
                settings.HotFolderConfigs.Add(config);
            return settings;
        }

        [Fact]
        public void InitHotFoldersUsesTheFoldersPrinterAndTheRegisteredProgram()
        {
            using (new PdfCreatorSetup())
            {
                var viewModel = new MainWindowViewModel();
                viewModel.InitHotFolders(SettingsWith(
                    new HotFolderConfig { Name = "Custom", UseCustomPrinter = true, CustomPrinter = "PDFCreator" },
                    new HotFolderConfig { Name = "Default", CustomPrinter = "PDFCreator" }));

                // The custom printer applies only when UseCustomPrinter is true; the second
                // folder's CustomPrinter is ignored and the default "Manual" is used.
                Assert.Equal("Custom", viewModel.HotFolders[0].Name);
                Assert.Equal("PDFCreator", viewModel.HotFolders[0].Printer.PdfCreatorPrinter);
                Assert.Equal("Manual", viewModel.HotFolders[1].Printer.PdfCreatorPrinter);

                var processFactory = new FailingProcessFactory();
                // Swapping the factory after InitHotFolders makes PrintFile throw at process start
                // while the start info it was given stays readable.
                viewModel.HotFolders[1].Printer.ProcessWrapperFactory = processFactory;
                Assert.Throws<Win32Exception>(() => viewModel.HotFolders[1].Printer.PrintFile("letter.txt"));
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDFCreator.exe"), processFactory.StartInfo.FileName);
                // Both the file and the printer name are quoted, and the printer is the default,
                // "Manual".
                Assert.Equal("/PrintFile=\"letter.txt\" /PrinterName=\"Manual\"", processFactory.StartInfo.Arguments);
            }
        }

        [Fact]
        public void StartRunsAndStopStopsTheHotFolders()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var hotFolder = setup.Folder("Hot");
                var viewModel = new MainWindowViewModel();
                viewModel.InitHotFolders(SettingsWith(new HotFolderConfig { Name = "Scans", HotFolderPath = hotFolder, DestinationPath = setup.Folder("Done"), UseUnprintableFolder = true, UnprintableFilesPath = setup.Folder("Unprintable") }));
                // One second caps how long a print attempt can hold this folder.
                viewModel.HotFolders[0].Printer.PrintTimeout = TimeSpan.FromSeconds(1);

                viewModel.StartHotFolderCommand.Execute(null);
                Assert.True(viewModel.IsRunning);
                // While running, neither start nor settings can be executed.
                Assert.False(viewModel.StartHotFolderCommand.IsExecutable);
                Assert.False(viewModel.SettingsCommand.IsExecutable);
                File.WriteAllText(Path.Combine(hotFolder, "while-running.xyz"), "");
                // The file reaching Unprintable shows that the started folder is watching.
                PdfCreatorSetup.WaitFor(() => File.Exists(Path.Combine(setup.Root, "Unprintable", "while-running.xyz")));

                viewModel.StopHotFolderCommand.Execute(null);
                Assert.False(viewModel.IsRunning);
                Assert.True(viewModel.SettingsCommand.IsExecutable);
                File.WriteAllText(Path.Combine(hotFolder, "after-stop.xyz"), "");
                // The wait gives a still-running folder time to move the file; the file staying
                // put shows watching stopped.
                Thread.Sleep(3000);
                Assert.True(File.Exists(Path.Combine(hotFolder, "after-stop.xyz")));
            }
        }

        [Fact]
        public void MissingFolderKeepsItStoppedAndShowsTheErrors()
        {
            using (var setup = new PdfCreatorSetup())
            {
                string message = null;
                var viewModel = new MainWindowViewModel { ShowMessageDialogAction = m => message = m };
                var hotFolder = setup.Folder("Hot");
                viewModel.InitHotFolders(SettingsWith(
                    new HotFolderConfig { Name = "Ready", HotFolderPath = hotFolder, DestinationPath = setup.Folder("Done"), UseUnprintableFolder = true, UnprintableFilesPath = setup.Folder("Unprintable") },
                    new HotFolderConfig { Name = "Scans", HotFolderPath = Path.Combine(setup.Root, "Missing"), DestinationPath = setup.Folder("Done") }));
                viewModel.HotFolders[0].Printer.PrintTimeout = TimeSpan.FromSeconds(1);

                viewModel.StartHotFolderCommand.Execute(null);

                Assert.False(viewModel.IsRunning);
                // The message carries one line per error, here the single one for the folder that
                // failed.
                Assert.Equal("The HotFolderPath for Scans is not valid." + Environment.NewLine, message);
                // The folder started before the failing one is stopped again.
                File.WriteAllText(Path.Combine(hotFolder, "after-failed-start.xyz"), "");
                // A Ready folder that is stopped again leaves the file in place, while a running
                // one would move it to Unprintable during this wait.
                Thread.Sleep(3000);
                Assert.True(File.Exists(Path.Combine(hotFolder, "after-failed-start.xyz")));
            }
        }
    }
}
