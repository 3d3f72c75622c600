// Stand-in for taldario.PDFCreator.Utilities: the file association check and unique file names that
// HotFolder calls.
using System.IO;
using Microsoft.Win32;
using SystemInterface.IO;

namespace taldario.PDFCreator.Utilities
{
    public static class FileUtil
    {
        /// <summary>
        /// True when the program registered for the extension in the classes root has an open
        /// command.
        /// </summary>
        public static bool FileAssocHasOpen(string extension)
        {
            using (var extensionKey = Registry.ClassesRoot.OpenSubKey(extension))
            {
                var progId = extensionKey == null ? null : extensionKey.GetValue("") as string;
                if (string.IsNullOrEmpty(progId))
                    return false;

                using (var commandKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command"))
                {
                    return commandKey != null;
                }
            }
        }
    }
}

namespace taldario.PDFCreator.Utilities.IO
{
    public class UniqueFilename
    {
        private readonly string _path;
        private readonly IFile _file;

        public UniqueFilename(string path, IFile file)
        {
            _path = path;
            _file = file;
        }

        /// <summary>
        /// The path itself when no file is there (or overwrite is set), else the first free name
        /// "name_2.ext", "name_3.ext", ... beside it.
        /// </summary>
        public string MakeUniqueFilename(bool overwrite)
        {
            if (overwrite || !_file.Exists(_path))
                return _path;

            var directory = Path.GetDirectoryName(_path);
            var name = Path.GetFileNameWithoutExtension(_path);
            var extension = Path.GetExtension(_path);
            string uniquePath;
            var number = 2;
            do
            {
                uniquePath = Path.Combine(directory, name + "_" + number++ + extension);
            } while (_file.Exists(uniquePath));

            return uniquePath;
        }
    }
}
