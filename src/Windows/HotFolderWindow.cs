/*
 * Base window for the application's windows, offering a ShowHelp helper that opens the help window
 * and, if that throws, shows the exception's interpreted error message in a modal dialog.
 */
using System;
using System.Windows;
using HotFolder.ErrorHandling;

namespace HotFolder.Windows
{
    public class HotFolderWindow : Window
    {
        protected void ShowHelp()
        {
            var help = new Help();
            try
            {
                help.Show();
            }
            catch (Exception ex)
            {
                var errorInterpreter = new ErrorCodeInterpreter(TranslationUtil.Instance);
                var message = errorInterpreter.InterpretErrorsInException(ex);
                var messageDialog = new MessageDialog(message, false);
                messageDialog.ShowDialog();
            }
        }
    }
}
