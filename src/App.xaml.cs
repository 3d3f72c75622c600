/*
 * Chooses the startup window: if the PDF creator reports itself installed, the main window opens
 * and is told whether the exact argument "-autoStart" was given; otherwise a notice window opens
 * and a warning is logged.
 */
using System.Linq;
using System.Windows;
using NLog;
using taldario.PDFCreator.Utilities;

namespace HotFolder
{
    public partial class App : Application
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            var isAutostart = e.Args.Any(s => s.Equals("-autoStart"));

            PdfCreator pc = new PdfCreator();

            if (pc.IsInstalled())
            {
                var wnd = new Windows.MainWindow(isAutostart);
                wnd.Show();
            }
            else
            {
                Windows.NoPdfCreatorInstalledWindow wnd = new Windows.NoPdfCreatorInstalledWindow();
                wnd.Show();

                // Logging is set up only on this branch, just before the warning is written.
                LoggingUtil.InitLogging();
                var logger = LogManager.GetCurrentClassLogger();
                logger.Warn("HotFolder was not able to start because PDFCreator is not installed!");
            }
        }
    }
}
