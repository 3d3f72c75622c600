using System;
using System.Diagnostics;
using HotFolder.Factories;
using NLog;

namespace HotFolder
{
    /// <summary>
    /// Prints files through the PDF printer program to the printer PdfCreatorPrinter, and raises
    /// PrintCompleted for every file printed.
    /// </summary>
    public class PdfPrinter
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly string _pdfCreatorPath;
        private readonly string _hotFolderName;

        public PdfPrinter(string pdfCreatorPath, string hotFolderName)
        {
            _pdfCreatorPath = pdfCreatorPath;
            _hotFolderName = hotFolderName;
            ProcessWrapperFactory = new ProcessWrapperFactory();
            PrintTimeout = TimeSpan.FromMinutes(1);
        }

        public string PdfCreatorPrinter { get; set; }

        public ProcessWrapperFactory ProcessWrapperFactory { get; set; }

        /// <summary>
        /// How long the program may take for one file before it is killed and the file counts as
        /// unprintable.
        /// </summary>
        public TimeSpan PrintTimeout { get; set; }

        public event EventHandler<PrintCompletedEventArgs> PrintCompleted;

        /// <summary>
        /// True when the program has printed the file and exited within PrintTimeout.
        /// </summary>
        public bool PrintFile(string filePath)
        {
            var arguments = "/PrintFile=\"" + filePath + "\" /PrinterName=\"" + PdfCreatorPrinter + "\"";
            var process = ProcessWrapperFactory.BuildProcessWrapper(new ProcessStartInfo(_pdfCreatorPath, arguments) { UseShellExecute = false });
            _logger.Debug("Printing {0} on {1}", filePath, PdfCreatorPrinter);
            process.Start();
            process.WaitForExit(PrintTimeout);

            if (!process.HasExited)
            {
                _logger.Warn("Printing {0} did not finish in time, the PDF printer program is stopped.", filePath);
                process.Kill();
                return false;
            }

            var handler = PrintCompleted;
            if (handler != null)
                handler(this, new PrintCompletedEventArgs(_hotFolderName, filePath, DateTime.Now));
            return true;
        }
    }
}
