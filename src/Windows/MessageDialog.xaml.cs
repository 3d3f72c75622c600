using System.Windows;

namespace HotFolder.Windows
{
	/// <summary>
	/// Interaction logic for MessageDialog.xaml
	/// </summary>
	public partial class MessageDialog : Window
	{
		private readonly bool _showCancel;

		/// <summary>
		/// Shown as the dialog's text. It is not a named element, so translating the window leaves
		/// it alone.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// With showCancel an additional Cancel button is shown and ShowDialog returns true only for
		/// OK. Without it, OK just closes the dialog.
		/// </summary>
		public MessageDialog(string message, bool showCancel)
		{
			Message = message;
			_showCancel = showCancel;

			InitializeComponent();
			DataContext = this;

			if (showCancel)
			{
				CancelButton.Visibility = Visibility.Visible;
			}
		}

		private void OkButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (_showCancel)
			{
				// Setting DialogResult closes the dialog and makes ShowDialog return true.
				DialogResult = true;
			}
			else
			{
				Close();
			}
		}

		private void MessageDialog_OnLoaded(object sender, RoutedEventArgs e)
		{
			TranslationUtil.Instance.TranslatorInstance.Translate(this);
		}
	}
}
