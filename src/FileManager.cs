/*
 * Moves files out of a hot folder tree into a destination tree, keeping each file's relative
 * subfolder, then removes source folders left empty. All directory and file access goes through
 * the replaceable Directory and File properties, which the constructor sets to real wrappers, so
 * moves, deletes, listing and the readability probe all pass through them. A static lock makes
 * moves from every instance run one at a time. Path validation wraps the given paths in a single
 * hot folder config and hands it to a validator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HotFolder.ErrorHandling;
using HotFolder.Settings;
using SystemInterface.IO;
using NLog;
using taldario.PDFCreator.Utilities.IO;

namespace HotFolder
{
    public class FileManager
    {
        private readonly string _hotFolderPath;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly SystemInterface.IO.IPath _path = new SystemWrapper.IO.PathWrap();

        /// <summary>
        /// Being static, it serialises moves across every FileManager instance, not just this one.
        /// </summary>
        private static readonly object LockObject = new object();

        public FileManager(string hotFolderPath)
        {
            _hotFolderPath = hotFolderPath;
            Directory = new SystemWrapper.IO.DirectoryWrap();
            File = new SystemWrapper.IO.FileWrap();
        }

        public IDirectory Directory { get; set; }
        public IFile File { get; set; }

        private string GetUniqueFileName(string fileName, string path)
        {
            var filePath = _path.Combine(path, fileName);
            return new UniqueFilename(filePath, File).MakeUniqueFilename(false);
        }

        private bool IsDirectoryEmpty(string directoryPath)
        {
            return !Directory.GetFileSystemEntries(directoryPath).Any();
        }

        /// <summary>
        /// Walks upward by recursion: it deletes an empty folder and then checks that folder's
        /// parent. It stops at the first folder that is not empty, or at the hot folder itself,
        /// which is never deleted. For example, with the hot folder at "C:\hot", moving the last
        /// file out of "C:\hot\a\b" removes b, then a, then stops.
        /// </summary>
        private void DeleteDirectoriesIfEmpty(string directoryPath)
        {
            // check if directory is empty
            if (IsDirectoryEmpty(directoryPath) == false || directoryPath.Equals(_hotFolderPath))
                return;

            // The parent is read before the delete because the recursion continues from it.
            var parentDir = Directory.GetParent(directoryPath).FullName;
            Directory.Delete(directoryPath);

            _logger.Trace("Deleted empty directory at {0}", directoryPath);
            DeleteDirectoriesIfEmpty(parentDir);
        }

        public virtual void MoveFile(string filePath, string destinationDirectory)
        {
            lock (LockObject)
            {
                _logger.Trace("Moving file {0} to {1}.", filePath, destinationDirectory);

                // Assumes filePath starts with the hot folder path plus one separator, which a
                // root such as "C:\\" already ends with; for "C:\\hot\\a\\b.doc" under "C:\\hot"
                // this gives "a".
                var subPath = _path.GetDirectoryName(filePath.Substring(_hotFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1));
                var fileName = _path.GetFileName(filePath);
                var directory = _path.Combine(destinationDirectory, subPath);

                var destFile = GetUniqueFileName(fileName, directory);

                // The folder to create is taken from the resolved destination path rather than
                // from directory, so it matches the path the move uses.
                var destDir = _path.GetDirectoryName(destFile);

                // create directories
                Directory.CreateDirectory(destDir);

                // The mirrored folder chain is created first because the move needs an existing
                // target folder.
                File.Move(filePath, destFile);
                _logger.Trace("File moved to {0}", destFile);

                // delete empty directories
                DeleteDirectoriesIfEmpty(_path.GetDirectoryName(filePath));
            }
        }

        public virtual string[] GetListOfAllFilesInDirectory(string dir)
        {
            // Searches every subfolder and returns paths prefixed by dir, which is the form
            // MoveFile expects for filePath.
            var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            _logger.Debug("{0} files found in {1}", files.Length, dir);
            return files;
        }

        public virtual void ValidateHotFolderPaths(string name, string hotfolder, string destination, string unprintable)
        {
            _logger.Trace("Validating Paths for {0}:", name);

            var configValidator = new Validator(Directory);
            // A null or empty unprintable path turns the unprintable folder off and is stored as
            // an empty string. The closing trace is reached only if the validator returns
            // normally.
            configValidator.ValidateHotFolderList(
                new List<HotFolderConfig>
                    {
                        new HotFolderConfig
                            {
                                Name = name,
                                HotFolderPath = hotfolder,
                                DestinationPath = destination,
                                UseUnprintableFolder = !string.IsNullOrEmpty(unprintable),
                                UnprintableFilesPath = unprintable??""
                            }
                    });

            _logger.Trace("All Paths for {0} are valid.", name);
        }

        public virtual bool FileExists(string fullPath)
        {
            return File.Exists(fullPath);
        }

        /// <summary>
        /// Probes the file by opening it for reading with read sharing and closing it at once. Any
        /// exception, such as another process holding a lock that denies read sharing, yields false
        /// and a debug entry.
        /// </summary>
        public virtual bool FileIsReadable(string fullPath)
        {
            // try to open file
            try
            {
                using (File.Open(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                }
            }
            catch (Exception)
            {
                _logger.Debug("Was not able to open the file {0}", fullPath);
                return false;
            }

            return true;
        }
    }
}
