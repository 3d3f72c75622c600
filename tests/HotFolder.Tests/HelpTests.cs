/*
 * Drives Help.Show into each of its three failures and checks that ErrorCodeInterpreter turns each
 * exception into its user-facing sentence. Two nested fakes steer it: one reports the temp folder
 * as the program's location, and one decides whether a program with an open command is reported
 * for ".pdf". In the last case Show gets as far as starting the reader, where
 * FailingProcessFactory throws and keeps the start info it was given.
 */
using System;
using System.ComponentModel;
using System.IO;
using HotFolder.ErrorHandling;
using HotFolder.Wrapper;
using Xunit;

namespace HotFolder.Tests
{
    public class HelpTests
    {
        /// <summary>
        /// With the temp folder as the program's location, Show looks for the help file where the
        /// test expects none.
        /// </summary>
        private class FolderWithoutHelp : AssemblyWrapper
        {
            public override string GetExecutingAssemblyLocation()
            {
                return Path.GetTempPath();
            }
        }

        private class PdfAssociation : FileUtilWrapper
        {
            public bool HasOpen { get; set; }

            /// <summary>
            /// True only for ".pdf" and only when HasOpen is set; every other extension has no open
            /// command.
            /// </summary>
            public override bool FileAssocHasOpen(string fileAssoc)
            {
                return HasOpen && fileAssoc == ".pdf";
            }
        }

        private static string ErrorText(Exception exception)
        {
            return new ErrorCodeInterpreter(TranslationUtil.Instance).InterpretErrorsInException(exception).Trim();
        }

        [Fact]
        public void ShowTellsWhyTheHelpFileDoesNotOpen()
        {
            var noHelpFile = Assert.Throws<FileNotFoundException>(() => new Help { Assembly = new FolderWithoutHelp(), FileUtil = new PdfAssociation { HasOpen = true } }.Show());
            Assert.Equal("No help file found.", ErrorText(noHelpFile));

            // HasOpen is left false, so no program is reported for PDF files.
            var noReader = Assert.Throws<ApplicationException>(() => new Help { FileUtil = new PdfAssociation() }.Show());
            Assert.Equal("There is no default program to open PDF files with.", ErrorText(noReader));

            var processFactory = new FailingProcessFactory();
            var notOpened = Assert.Throws<Win32Exception>(() => new Help { FileUtil = new PdfAssociation { HasOpen = true }, ProcessFactory = processFactory }.Show());
            Assert.Equal("An error occurred while opening the help file.", ErrorText(notOpened));
            // The help file is looked up in a Help subfolder of the test's base directory.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "HotFolder_UserGuide.pdf"), processFactory.StartInfo.FileName);
        }
    }
}
