using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using HotFolder.ErrorHandling;
using HotFolder.Settings;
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
			// ShowDialog returns a nullable bool, so both cancelling and closing without a result
			// leave here.
			if (inputBox.ShowDialog() != true)
			{
				return;
			}

			// InputText may be null. Trimming makes a blank name count as empty, and the trimmed
			// name is the one checked and created.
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
			// With nothing selected the click does nothing.
			var config = _viewModel.GetCurrentItem();
			if (config != null)
			{
				_viewModel.DeleteFolder(config);
			}
		}

		private void BrowseHotFolderPathButton_OnClick(object sender, RoutedEventArgs e)
		{
			BrowseForFolder(config => config.HotFolderPath, (config, path) => config.HotFolderPath = path);
		}

		private void BrowseDestinationPathButton_OnClick(object sender, RoutedEventArgs e)
		{
			BrowseForFolder(config => config.DestinationPath, (config, path) => config.DestinationPath = path);
		}

		private void BrowseUnprintablePathButton_OnClick(object sender, RoutedEventArgs e)
		{
			BrowseForFolder(config => config.UnprintableFilesPath, (config, path) => config.UnprintableFilesPath = path);
		}

		/// <summary>
		/// Sets the folder chosen for the current item. HotFolderConfig raises no change events, so
		/// the view is refreshed to make the bindings read it again; the current item is kept.
		/// </summary>
		private void BrowseForFolder(Func<HotFolderConfig, string> getPath, Action<HotFolderConfig, string> setPath)
		{
			var config = _viewModel.GetCurrentItem();
			if (config == null)
			{
				return;
			}
			// The dialog opens at the current path and is disposed when it closes, whatever the
			// result.
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = getPath(config) })
			{
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					setPath(config, dialog.SelectedPath);
					_viewModel.HotFolderListView.Refresh();
				}
			}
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

			// Setting DialogResult closes the window shown with ShowDialog and makes that call
			// return true.
			DialogResult = true;
		}

		private void ShowMessage(string message)
		{
			// The owner keeps the message above this window.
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
			// Translation runs at Loaded, when the named elements of the window exist.
			TranslationUtil.Instance.TranslatorInstance.Translate(this);
		}
	}
}
