/*
 * Checks that the Validator reports every problem in a list of hot-folder configs through one
 * DirectoryNotFoundException, and that ErrorCodeInterpreter turns those errors into translated
 * lines. It also covers an exception that carries no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HotFolder.ErrorHandling;
using HotFolder.Settings;
using Xunit;

namespace HotFolder.Tests
{
    public class ValidatorTests
    {
        [Fact]
        public void EachSettingsErrorIsToldInText()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var done = setup.Folder("Done");
                var missing = Path.Combine(setup.Root, "Missing");
                // Each config triggers one case; UnusedUnprintable has a missing unprintable path
                // but UseUnprintableFolder is off, so no message is expected for it.
                var configs = new List<HotFolderConfig>
                {
                    new HotFolderConfig { Name = "NoHotFolder", HotFolderPath = missing, DestinationPath = done },
                    new HotFolderConfig { Name = "NoDestination", HotFolderPath = setup.Folder("A") },
                    new HotFolderConfig { Name = "NoUnprintable", HotFolderPath = setup.Folder("B"), DestinationPath = done, UseUnprintableFolder = true, UnprintableFilesPath = missing },
                    new HotFolderConfig { Name = "UnusedUnprintable", HotFolderPath = setup.Folder("C"), DestinationPath = done, UnprintableFilesPath = missing },
                    new HotFolderConfig { Name = "Same", HotFolderPath = done, DestinationPath = Path.Combine(done, "..", "Done") },
                    new HotFolderConfig { Name = "Twice", HotFolderPath = setup.Folder("D"), DestinationPath = done },
                    new HotFolderConfig { Name = "Again", HotFolderPath = setup.Folder("D"), DestinationPath = done },
                };

                var exception = Assert.Throws<DirectoryNotFoundException>(() => new Validator().ValidateHotFolderList(configs));

                var lines = new[]
                {
                    "The HotFolderPath for NoHotFolder is not valid.",
                    "The DestinationPath for NoDestination is not valid.",
                    "The UnprintablePath for NoUnprintable is not valid.",
                    "The HotFolder and the DestinationFolder for Same are the same.",
                    "The chosen folder for Twice is being watched already.",
                    "The chosen folder for Again is being watched already.",
                    ""
                };
                Assert.Equal(string.Join(Environment.NewLine, lines), new ErrorCodeInterpreter(TranslationUtil.Instance).InterpretErrorsInException(exception));
            }
        }

        [Fact]
        public void AnExceptionWithoutErrorsIsUnspecified()
        {
            // A plain IOException carries no errors, so the generic message is expected.
            Assert.Equal("An unspecified error occurred.", new ErrorCodeInterpreter(TranslationUtil.Instance).InterpretErrorsInException(new IOException()));
        }
    }
}
