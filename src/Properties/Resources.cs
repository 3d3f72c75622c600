using System.Drawing;

namespace HotFolder.Properties
{
    /// <summary>
    /// The tray icons, embedded from Properties\*.ico: HotFolder while running, HotFolder_dark while
    /// stopped.
    /// </summary>
    internal static class Resources
    {
        internal static Icon HotFolder
        {
            get { return LoadIcon("HotFolder.ico"); }
        }

        internal static Icon HotFolder_dark
        {
            get { return LoadIcon("HotFolder_dark.ico"); }
        }

        private static Icon LoadIcon(string fileName)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("HotFolder.Properties." + fileName))
            {
                return new Icon(stream);
            }
        }
    }
}
