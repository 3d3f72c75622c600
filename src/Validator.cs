/*
 * Checks a list of hot-folder configurations and throws one DirectoryNotFoundException whose Data
 * "Errors" entry lists every problem found, each tagged with the entry's Name. For each entry it
 * checks that the hot, destination and (when enabled) unprintable folders exist, that no other
 * entry watches the same hot folder, and that the hot and destination folders differ.
 */
using HotFolder.ErrorHandling;
using HotFolder.Settings;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SystemInterface.IO;
using SystemWrapper.IO;
using IOPath = System.IO.Path;

namespace HotFolder {
	public class Validator {
		public Validator() : this(new DirectoryWrap()) {}
		public Validator(IDirectory directory) {
			Directory = directory;
		}

		public IDirectory Directory { get; set; }

		private IList<Error> GetErrorsInHotFolders(IList<HotFolderConfig> hotFolderList) {
			var errors = new List<Error>();
			foreach(var hotFolder in hotFolderList) {
				if(HasPathNotValidError(hotFolder.HotFolderPath)) {
					errors.Add(Error.CreateSettingsError(ErrorCode.HotFolderPathNotValid, hotFolder.Name));
				}
				if(HasPathNotValidError(hotFolder.DestinationPath)) {
					errors.Add(Error.CreateSettingsError(ErrorCode.DestinationPathNotValid, hotFolder.Name));
				}
				if(hotFolder.UseUnprintableFolder && HasPathNotValidError(hotFolder.UnprintableFilesPath)) {
					errors.Add(Error.CreateSettingsError(ErrorCode.UnprintablePathNotValid, hotFolder.Name));
				}
				// A duplicated hot folder is reported once for each entry that uses it, so two
				// entries sharing one path produce two errors.
				if(HasFolderAlreadyWatchedError(hotFolder.HotFolderPath, hotFolderList)) {
					errors.Add(Error.CreateSettingsError(ErrorCode.ChosenFolderAlreadyUsed, hotFolder.Name));
				}
				if(HasSameFolderError(hotFolder.HotFolderPath, hotFolder.DestinationPath)) {
					errors.Add(Error.CreateSettingsError(ErrorCode.SameFolder, hotFolder.Name));
				}
			}
			return errors;
		}

		public void ValidateHotFolderList(IList<HotFolderConfig> hotFolderList) {
			IList<Error> errors = GetErrorsInHotFolders(hotFolderList);
			if (errors.Any()) { 
				throw new DirectoryNotFoundException {Data = {{"Errors", errors}}};
			}
		}

		private bool HasPathNotValidError(string path) {
			return !Directory.Exists(path);
		}

		private bool HasSameFolderError(string hotFolderPath, string destinationFolderPath) {
			// Empty paths are skipped because GetFullPath would throw on them.
			if (hotFolderPath.Equals("") || destinationFolderPath.Equals("")) {
				return false;
			}
			// Full paths are compared so that relative and absolute spellings of one folder match;
			// the comparison is ordinal, so "C:\\Hot" and "c:\\hot" count as different.
			hotFolderPath = IOPath.GetFullPath(hotFolderPath);
			destinationFolderPath = IOPath.GetFullPath(destinationFolderPath);
			return hotFolderPath.Equals(destinationFolderPath);
		}

		private bool HasFolderAlreadyWatchedError(string folderPath, IList<HotFolderConfig> hotFolderList) {
			if (string.IsNullOrEmpty(folderPath)) {
				return false;
			}
			// Paths are compared as exact strings without normalizing them; a count above 1 means
			// at least one other entry has the same path.
			return hotFolderList.Count(config => config.HotFolderPath.Equals(folderPath)) > 1;
		}
	}
}
