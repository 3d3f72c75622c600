using System;

namespace HotFolder
{
    /// <summary>
    /// One printed file, as the main window lists it.
    /// </summary>
    public class PrintCompletedEventArgs : EventArgs
    {
        public PrintCompletedEventArgs(string hotFolderName, string fileName, DateTime printTime)
        {
            HotFolderName = hotFolderName;
            FileName = fileName;
            PrintTime = printTime;
        }

        public string HotFolderName { get; private set; }
        public string FileName { get; private set; }
        public DateTime PrintTime { get; private set; }
    }
}
