/*
 * Opens the bundled PDF user guide with the system's default PDF program. Show first locates the
 * guide relative to the executing assembly, then checks that .pdf has an open association, and
 * only then starts a process for the file. Each failure throws an exception whose Data "Errors"
 * entry holds one Error, which ErrorCodeInterpreter can turn into a message. All access to the
 * file system, the assembly, processes and file associations goes through settable wrapper
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using HotFolder.ErrorHandling;
using HotFolder.Factories;
using HotFolder.Wrapper;
using SystemInterface.IO;
using SystemWrapper.IO;
using IOPath = System.IO.Path;

namespace HotFolder {
    public class Help {
        private AssemblyWrapper _assembly = new AssemblyWrapper();
        private ProcessWrapperFactory _processFactory = new ProcessWrapperFactory();
        private IDirectory _directory = new DirectoryWrap();
        private IFile _file = new FileWrap();
        private FileUtilWrapper _fileUtil = new FileUtilWrapper();
        public AssemblyWrapper Assembly {
            get { return _assembly; }
            set { _assembly = value; }
        }

        public IDirectory Directory {
            get { return _directory; }
            set { _directory = value; }
        }

        public IFile File {
            get { return _file; }
            set { _file = value; }
        }

        public ProcessWrapperFactory ProcessFactory {
            // The getter is private, so the factory can be replaced from outside but not read.
            private get { return _processFactory; }
            set { _processFactory = value; }
        }

        public FileUtilWrapper FileUtil {
            get { return _fileUtil; }
            set { _fileUtil = value; }
        }

        public void Show() {
            var helpFile = FindHelpFilePath();
            ThrowExceptionIfPathIsEmpty(helpFile);
            ThrowExceptionIfNoDefaultPdfReaderFound();

            var startInfo = new ProcessStartInfo(helpFile);
            try {
                var process = ProcessFactory.BuildProcessWrapper(startInfo);
                process.Start();
            }
            catch(Exception e) {
                // The original exception is rethrown with its stack trace once the Error list is
                // attached; Data.Add throws if the exception already has an "Errors" entry.
                e.Data.Add("Errors", new List<Error> {Error.CreateError(ErrorCode.ErrorOpeningHelpFile)});
                throw;
            }
        }

        private void ThrowExceptionIfNoDefaultPdfReaderFound() {
            if(!FileUtil.FileAssocHasOpen(".pdf")) {
                throw new ApplicationException {Data = {{"Errors", new List<Error>{Error.CreateError(ErrorCode.NoDefaultPdfReaderFound)}}}};
            }
        }

        private void ThrowExceptionIfPathIsEmpty(string path) {
            if(string.IsNullOrEmpty(path)) {
                throw new FileNotFoundException {Data = {{"Errors", new List<Error> {Error.CreateError(ErrorCode.NoHelpFileFound)}}}};
            }
        }

        private string FindHelpFilePath() {
			// Each folder is combined with the assembly location and resolved to a full path; for
			// example, "..\\..\\Help" climbs two levels before the guide's file name is appended.
			var searchedFolders = new[] {
				"Help",
				"..\\..\\Help",
			};
			string currentPath = Assembly.GetExecutingAssemblyLocation();
			if (currentPath == null) {
				return "";
			}
            foreach(string helpFolder in searchedFolders) {
				string fullHelpFolderPath = IOPath.GetFullPath(IOPath.Combine(currentPath, helpFolder));
				string fullHelpFileName = IOPath.Combine(fullHelpFolderPath, "HotFolder_UserGuide.pdf");
				
				// The first folder that exists and contains the guide wins, so "Help" takes
				// precedence. An empty string signals "not found" to ThrowExceptionIfPathIsEmpty.
				if (Directory.Exists(fullHelpFolderPath) && File.Exists(fullHelpFileName)) {
					return fullHelpFileName;
				}
			}
            return "";
        }
    }
}
