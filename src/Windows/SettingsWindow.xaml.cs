using System.IO;
using System.Windows;
using System.Windows.Input;
using HotFolder.ErrorHandling;
using HotFolder.ViewModels;

namespace HotFolder.Windows
{
	/// <summary>
	/// Interaction logic for SettingsWindow.xaml
	/// </summary>
	public partial class SettingsWindow : HotFolderWindow
	{
		private readonly SettingsWindowViewModel _viewModel;

		public SettingsWindow(SettingsWindowViewModel viewModel)
		{
			InitializeComponent();
			_viewModel = viewModel;
			DataContext = _viewModel;
		}

		private void AddButton_OnClick(object sender, RoutedEventArgs e)
		{
			var inputBox = new InputBoxWindow { Owner = this };
			if (inputBox.ShowDialog() != true)
			{
				return;
			}

			var name = (inputBox.InputText ?? "").Trim();
			if (name.Equals(""))
			{
				ShowMessage(TranslationUtil.Instance.GetTranslation("SettingsWindow", "EmptyFolderName",
					"Please enter a name for the HotFolder."));
				return;
			}
			if (_viewModel.CheckIfFolderNameExists(name))
			{
				ShowMessage(TranslationUtil.Instance.GetTranslation("SettingsWindow", "FolderNameExists",
					"A HotFolder with this name already exists."));
				return;
			}

			_viewModel.CreateNewFolder(name);
		}

		private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
		{
			var config = _viewModel.GetCurrentItem();
			if (config != null)
			{
				_viewModel.DeleteFolder(config);
			}
		}

		private void BrowseHotFolderPathButton_OnClick(object sender, RoutedEventArgs e)
		{
			var config = _viewModel.GetCurrentItem();
			if (config == null)
			{
				return;
			}
			var path = BrowseForFolder(config.HotFolderPath);
			if (path != null)
			{
				config.HotFolderPath = path;
				RefreshCurrentItem();
			}
		}

		private void BrowseDestinationPathButton_OnClick(object sender, RoutedEventArgs e)
		{
			var config = _viewModel.GetCurrentItem();
			if (config == null)
			{
				return;
			}
			var path = BrowseForFolder(config.DestinationPath);
			if (path != null)
			{
				config.DestinationPath = path;
				RefreshCurrentItem();
			}
		}

		private void BrowseUnprintablePathButton_OnClick(object sender, RoutedEventArgs e)
		{
			var config = _viewModel.GetCurrentItem();
			if (config == null)
			{
				return;
			}
			var path = BrowseForFolder(config.UnprintableFilesPath);
			if (path != null)
			{
				config.UnprintableFilesPath = path;
				RefreshCurrentItem();
			}
		}

		/// <summary>
		/// Returns the chosen folder, or null when the dialog was cancelled.
		/// </summary>
		private string BrowseForFolder(string currentPath)
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
			{
				dialog.SelectedPath = currentPath;
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					return dialog.SelectedPath;
				}
			}
			return null;
		}

		/// <summary>
		/// HotFolderConfig raises no change events, so after code has changed the current item the
		/// view is refreshed to make the bindings read it again. The current item is kept.
		/// </summary>
		private void RefreshCurrentItem()
		{
			_viewModel.HotFolderListView.Refresh();
		}

		private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
		{
			_viewModel.RefreshPrinterList();
		}

		/// <summary>
		/// Invalid folders keep the window open with the validation errors; otherwise it closes
		/// with DialogResult true.
		/// </summary>
		private void SaveButton_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				_viewModel.SaveChangesToSettingsObject();
			}
			catch (DirectoryNotFoundException ex)
			{
				var errorCodeInterpreter = new ErrorCodeInterpreter(TranslationUtil.Instance);
				ShowMessage(errorCodeInterpreter.InterpretErrorsInException(ex));
				return;
			}

			DialogResult = true;
		}

		private void ShowMessage(string message)
		{
			var messageDialog = new MessageDialog(message, false) { Owner = this };
			messageDialog.ShowDialog();
		}

		/// <summary>
		/// F1 opens help from anywhere in the window.
		/// </summary>
		private void SettingsWindow_OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				ShowHelp();
			}
		}

		private void SettingsWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			TranslationUtil.Instance.TranslatorInstance.Translate(this);
		}
	}
}
