using System.Windows;

namespace HotFolder.Windows
{
	/// <summary>
	/// Interaction logic for NoPdfCreatorInstalledWindow.xaml
	/// </summary>
	public partial class NoPdfCreatorInstalledWindow : Window
	{
		public NoPdfCreatorInstalledWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The window is shown with Show, not ShowDialog, so it is closed directly.
		/// </summary>
		private void OkButton_OnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void NoPdfCreatorInstalledWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			TranslationUtil.Instance.TranslatorInstance.Translate(this);
		}
	}
}
