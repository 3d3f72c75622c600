// Stand-in for the SystemInterface wrapper library (not served by NuGet here): the interfaces over
// System.IO and the registry that HotFolder calls, with only the members it uses.
using System.IO;

namespace SystemInterface.IO
{
    public interface IDirectory
    {
        bool Exists(string path);
        IDirectoryInfo CreateDirectory(string path);
        void Delete(string path);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
        string[] GetFileSystemEntries(string path);
        IDirectoryInfo GetParent(string path);
    }

    public interface IDirectoryInfo
    {
        string FullName { get; }
    }

    public interface IFile
    {
        bool Exists(string path);
        void Delete(string path);
        void Move(string sourceFileName, string destFileName);
        Stream Open(string path, FileMode mode, FileAccess access, FileShare share);
        FileAttributes GetAttributes(string path);
        void SetAttributes(string path, FileAttributes fileAttributes);
        void WriteAllLines(string path, string[] contents);
    }

    public interface IPath
    {
        string Combine(string path1, string path2);
        string GetDirectoryName(string path);
        string GetFileName(string path);
    }

    public interface IFileSystemWatcher
    {
        string Path { get; set; }
        bool IncludeSubdirectories { get; set; }
        bool EnableRaisingEvents { get; set; }
        event FileSystemEventHandler Created;
    }
}

namespace SystemInterface.Microsoft.Win32
{
    public interface IRegistry
    {
        IRegistryKey CurrentUser { get; }
        object GetValue(string keyName, string valueName, object defaultValue);
    }

    public interface IRegistryKey
    {
        IRegistryKey OpenSubKey(string name, bool writable);
        void SetValue(string name, object value);
        void DeleteValue(string name, bool throwOnMissingValue);
        void Close();
    }
}
