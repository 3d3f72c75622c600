using System;
using System.Collections.Generic;
using System.IO;
using HotFolder.Factories;
using Xunit;

namespace HotFolder.Tests
{
    public class HotFolderObserverTests
    {
        /// <summary>
        /// unprintableFolder may be null, as the first test passes, to run without an unprintable
        /// folder. Watching starts only after the printer and its event handler are attached.
        /// </summary>
        private static HotFolderObserver StartObserver(PdfCreatorSetup setup, string unprintableFolder, List<PrintCompletedEventArgs> printed)
        {
            var observer = new HotFolderObserverFactory().BuildHotFolder(setup.Folder("Hot"), setup.Folder("Done"), unprintableFolder);
            observer.Name = "Scans";
            observer.Printer = new PdfPrinter(new PdfCreator().PdfCreatorPath, "Scans") { PdfCreatorPrinter = "PDFCreator", PrintTimeout = TimeSpan.FromSeconds(2) };
            observer.Printer.PrintCompleted += (sender, e) => printed.Add(e);
            observer.StartWatching();
            return observer;
        }

        [Fact]
        public void TextFileDroppedIntoASubfolderIsPrintedAndMovedOn()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var letter = Path.Combine(setup.Folder(Path.Combine("Hot", "Letters")), "letter.txt");
                var printed = new List<PrintCompletedEventArgs>();
                var observer = StartObserver(setup, null, printed);
                // The file is written after watching starts and inside a subfolder, so the
                // observer has to notice a new file below the hot folder root.
                File.WriteAllText(letter, "Dear (Sir)");

                PdfCreatorSetup.WaitFor(() => File.Exists(Path.Combine(setup.Root, "Done", "Letters", "letter.txt")));
                observer.StopWatching();

                var pdf = File.ReadAllText(Path.Combine(setup.AutoSaveFolder, "letter.pdf"));
                Assert.StartsWith("%PDF", pdf);
                Assert.Contains(@"(Dear \(Sir\))", pdf);
                Assert.Equal("Scans", printed[0].HotFolderName);
                // FileName is the file's path in the hot folder, not its new path in Done.
                Assert.Equal(letter, printed[0].FileName);
                // Letters is removed once its only file has been moved out.
                Assert.False(Directory.Exists(Path.Combine(setup.Root, "Hot", "Letters")));
            }
        }

        [Fact]
        public void FileThatCannotBePrintedEndsInTheUnprintableFolder()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var hotFolder = setup.Folder("Hot");
                // Both files exist before StartWatching, so they have to be picked up when
                // watching starts, not through a created-file event.
                File.WriteAllText(Path.Combine(hotFolder, "desktop.ini"), "[.ShellClassInfo]");
                File.WriteAllText(Path.Combine(hotFolder, "photo.xyz"), "no program prints this");
                var printed = new List<PrintCompletedEventArgs>();

                var observer = StartObserver(setup, setup.Folder("Unprintable"), printed);

                PdfCreatorSetup.WaitFor(() => File.Exists(Path.Combine(setup.Root, "Unprintable", "photo.xyz")));
                observer.StopWatching();
                Assert.Empty(printed);
                // desktop.ini is neither printed nor moved and is the only entry left in the hot
                // folder.
                Assert.Equal(new[] { Path.Combine(hotFolder, "desktop.ini") }, Directory.GetFileSystemEntries(hotFolder));
            }
        }
    }
}
