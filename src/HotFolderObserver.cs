using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using SystemInterface.IO;

namespace HotFolder
{
    /// <summary>
    /// Watches a hot folder and its subfolders. Every file found there is printed with Printer and
    /// then moved to the destination, or to the unprintable folder (if any) when printing fails.
    /// Files are handled one at a time, off the watcher's thread.
    /// </summary>
    public class HotFolderObserver
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly string _hotFolder;
        private readonly string _destinationFolder;
        private readonly string _unprintableFolder;
        private readonly IFileSystemWatcher _fileSystemWatcher;
        private readonly object _queueLock = new object();
        private Task _lastFileTask = Task.FromResult(0);

        public HotFolderObserver(string hotFolder, string destinationFolder, IFileSystemWatcher fileSystemWatcher, string unprintableFolder)
        {
            _hotFolder = hotFolder;
            _destinationFolder = destinationFolder;
            _unprintableFolder = unprintableFolder;
            _fileSystemWatcher = fileSystemWatcher;
            _fileSystemWatcher.Created += FileSystemWatcher_Created;
            FileManager = new FileManager(hotFolder);
        }

        public string Name { get; set; }
        public PdfPrinter Printer { get; set; }
        public FileManager FileManager { get; set; }

        /// <summary>
        /// Throws DirectoryNotFoundException with the Errors of invalid paths, and then does not
        /// start. Files already in the folder are taken first.
        /// </summary>
        public void StartWatching()
        {
            FileManager.ValidateHotFolderPaths(Name, _hotFolder, _destinationFolder, _unprintableFolder);

            _fileSystemWatcher.Path = _hotFolder;
            _fileSystemWatcher.IncludeSubdirectories = true;
            _fileSystemWatcher.EnableRaisingEvents = true;

            foreach (var filePath in FileManager.GetListOfAllFilesInDirectory(_hotFolder))
            {
                AddFile(filePath);
            }
        }

        public void StopWatching()
        {
            _fileSystemWatcher.EnableRaisingEvents = false;
        }

        private void FileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            AddFile(e.FullPath);
        }

        private void AddFile(string filePath)
        {
            lock (_queueLock)
            {
                _lastFileTask = _lastFileTask.ContinueWith(task => HandleFile(filePath));
            }
        }

        private void HandleFile(string filePath)
        {
            try
            {
                // The desktop.ini that SettingsManager writes belongs to the folder. Folders, and
                // files gone meanwhile, are not printed.
                if (Path.GetFileName(filePath).Equals("desktop.ini", StringComparison.OrdinalIgnoreCase) || !FileManager.FileExists(filePath))
                    return;

                // The file stays unreadable until its copy has finished.
                while (!FileManager.FileIsReadable(filePath))
                {
                    Thread.Sleep(500);
                    if (!FileManager.FileExists(filePath))
                        return;
                }

                if (Printer.PrintFile(filePath))
                {
                    FileManager.MoveFile(filePath, _destinationFolder);
                }
                else if (!string.IsNullOrEmpty(_unprintableFolder))
                {
                    FileManager.MoveFile(filePath, _unprintableFolder);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to handle {0} in HotFolder {1}", filePath, Name);
            }
        }
    }
}
