/*
 * Code-behind for an instructions window built on HotFolderWindow. Its content is translated on
 * load, and pressing F1 calls ShowHelp.
 */
using System.Windows;
using System.Windows.Input;

namespace HotFolder.Windows
{
    /// <summary>
    /// Interaction logic for InstructionsWindow.xaml
    /// </summary>
    public partial class InstructionsWindow : HotFolderWindow
    {
        public InstructionsWindow()
        {
            InitializeComponent();
        }

		private void InstructionsWindow_OnKeyDown(object sender, KeyEventArgs e)
		{
			// Other keys are not handled here, and e.Handled is left unset.
			if (e.Key == Key.F1)
			{
				ShowHelp();
			}
		}

		private void InstructionsWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
            TranslationUtil.Instance.TranslatorInstance.Translate(this);
		}
	}
}
