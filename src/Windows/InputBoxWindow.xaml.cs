/*
 * Code-behind for a prompt dialog. Its content is translated when it loads, and OK sets
 * DialogResult to true and closes it, so ShowDialog reports true.
 */
using System.Windows;
using System.Windows.Controls;

namespace HotFolder.Windows
{
	/// <summary>
	/// Interaction logic for InputBoxWindow.xaml
	/// </summary>
	public partial class InputBoxWindow:Window
	{
		public string InputText { get; set; }

		public InputBoxWindow()
		{
			InitializeComponent();
		}

		private void OkButton_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void InputBoxWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			TranslationUtil.Instance.TranslatorInstance.Translate(this);
		}
	}
}
