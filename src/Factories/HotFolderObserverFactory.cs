/*
 * Creates HotFolderObserver instances. The shorter overload supplies a new FileSystemWatcherWrap,
 * while the longer one accepts any IFileSystemWatcher; both are virtual and can be overridden.
 */
using SystemInterface.IO;
using SystemWrapper.IO;

namespace HotFolder.Factories {
	public class HotFolderObserverFactory {
		public virtual HotFolderObserver BuildHotFolder(string hotFolder, string destinationFolder, IFileSystemWatcher fileSystemWatcher, string unprintableFolder = null) {
			return new HotFolderObserver(hotFolder, destinationFolder, fileSystemWatcher, unprintableFolder);
		}
		public virtual HotFolderObserver BuildHotFolder(string hotFolder, string destinationFolder, string unprintableFolder = null) {
			return BuildHotFolder(hotFolder, destinationFolder, new FileSystemWatcherWrap(), unprintableFolder);
		}
	}
}
