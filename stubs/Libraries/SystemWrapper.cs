// Stand-in for the SystemWrapper library (not served by NuGet here): the wrappers that hand the
// SystemInterface calls on to System.IO, FileSystemWatcher and Microsoft.Win32.Registry.
using System.IO;
using Microsoft.Win32;
using SystemInterface.IO;
using SystemInterface.Microsoft.Win32;

namespace SystemWrapper.IO
{
    public class DirectoryInfoWrap : IDirectoryInfo
    {
        private readonly DirectoryInfo _directoryInfo;

        public DirectoryInfoWrap(DirectoryInfo directoryInfo)
        {
            _directoryInfo = directoryInfo;
        }

        public string FullName
        {
            get { return _directoryInfo.FullName; }
        }
    }

    public class DirectoryWrap : IDirectory
    {
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public IDirectoryInfo CreateDirectory(string path)
        {
            return new DirectoryInfoWrap(Directory.CreateDirectory(path));
        }

        public void Delete(string path)
        {
            Directory.Delete(path);
        }

        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public string[] GetFileSystemEntries(string path)
        {
            return Directory.GetFileSystemEntries(path);
        }

        public IDirectoryInfo GetParent(string path)
        {
            var parent = Directory.GetParent(path);
            return parent == null ? null : new DirectoryInfoWrap(parent);
        }
    }

    public class FileWrap : IFile
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        public void Move(string sourceFileName, string destFileName)
        {
            File.Move(sourceFileName, destFileName);
        }

        public Stream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return File.Open(path, mode, access, share);
        }

        public FileAttributes GetAttributes(string path)
        {
            return File.GetAttributes(path);
        }

        public void SetAttributes(string path, FileAttributes fileAttributes)
        {
            File.SetAttributes(path, fileAttributes);
        }

        public void WriteAllLines(string path, string[] contents)
        {
            File.WriteAllLines(path, contents);
        }
    }

    public class PathWrap : IPath
    {
        public string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }

    public class FileSystemWatcherWrap : IFileSystemWatcher
    {
        private readonly FileSystemWatcher _watcher = new FileSystemWatcher();

        public string Path
        {
            get { return _watcher.Path; }
            set { _watcher.Path = value; }
        }

        public bool IncludeSubdirectories
        {
            get { return _watcher.IncludeSubdirectories; }
            set { _watcher.IncludeSubdirectories = value; }
        }

        public bool EnableRaisingEvents
        {
            get { return _watcher.EnableRaisingEvents; }
            set { _watcher.EnableRaisingEvents = value; }
        }

        public event FileSystemEventHandler Created
        {
            add { _watcher.Created += value; }
            remove { _watcher.Created -= value; }
        }
    }
}

namespace SystemWrapper.Microsoft.Win32
{
    public class RegistryKeyWrap : IRegistryKey
    {
        private readonly RegistryKey _key;

        public RegistryKeyWrap(RegistryKey key)
        {
            _key = key;
        }

        public IRegistryKey OpenSubKey(string name, bool writable)
        {
            var subKey = _key.OpenSubKey(name, writable);
            return subKey == null ? null : new RegistryKeyWrap(subKey);
        }

        public void SetValue(string name, object value)
        {
            _key.SetValue(name, value);
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            _key.DeleteValue(name, throwOnMissingValue);
        }

        public void Close()
        {
            _key.Close();
        }
    }

    public class RegistryWrap : IRegistry
    {
        public IRegistryKey CurrentUser
        {
            get { return new RegistryKeyWrap(Registry.CurrentUser); }
        }

        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            return Registry.GetValue(keyName, valueName, defaultValue);
        }
    }
}
