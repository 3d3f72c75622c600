using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using HotFolder.ViewModels;

namespace HotFolder.Windows
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : HotFolderWindow
	{
		private readonly SettingsManager _settingsManager;

		/// <summary>
		/// Decided in the constructor and acted on once the window is loaded.
		/// </summary>
		private bool _showInstructions;

		public MainWindowViewModel ViewModel { get; private set; }

		public MainWindow(bool isAutostart)
		{
			InitializeComponent();

			LoggingUtil.InitLogging();
			_settingsManager = new SettingsManager();
			_settingsManager.LoadSettings();
			var settings = _settingsManager.Settings;
			LoggingUtil.ApplyLogging(settings.GeneralSettings.LoggingLevel);
			TranslationUtil.Instance.SwitchLanguage(settings.GeneralSettings.Language);

			ViewModel = new MainWindowViewModel();
			DataContext = ViewModel;
			ViewModel.InitHotFolders(settings);
			ViewModel.ShowSettingsAction = ShowSettings;
			ViewModel.ShowMessageDialogAction = ShowMessageDialog;

			var minimizeToTray = MinimizeToTray.Enable(this);

			_showInstructions = !_settingsManager.HasHotFolderConfigurations();

			if (isAutostart)
			{
				// Execute does not check CanExecute itself; without a hot folder there is nothing
				// to start.
				if (ViewModel.StartHotFolderCommand.CanExecute(null))
				{
					ViewModel.StartHotFolderCommand.Execute(null);
				}
				WindowState = WindowState.Minimized;
				// The window is not shown yet, so the tray state is synced directly.
				minimizeToTray.UpdateWindowState();
			}
		}

		private void ShowSettings()
		{
			// SaveSettings compares the new settings with the current ones, so the dialog edits a
			// copy.
			var viewModel = new SettingsWindowViewModel { Settings = _settingsManager.Settings.Copy() };
			var settingsWindow = new SettingsWindow(viewModel) { Owner = this };

			if (settingsWindow.ShowDialog() == true)
			{
				_settingsManager.SaveSettings(viewModel.Settings);
				LoggingUtil.ApplyLogging(viewModel.Settings.GeneralSettings.LoggingLevel);
				TranslationUtil.Instance.SwitchLanguage(viewModel.Settings.GeneralSettings.Language);
				ViewModel.InitHotFolders(_settingsManager.Settings);
				TranslationUtil.Instance.TranslatorInstance.Translate(this);
			}
		}

		/// <summary>
		/// The dialog is only owned by this window while it is shown normally: a minimized or not
		/// yet shown owner would hide the dialog or refuse it.
		/// </summary>
		private void ShowMessageDialog(string message)
		{
			var messageDialog = new MessageDialog(message, false);
			if (IsVisible && WindowState != WindowState.Minimized)
			{
				messageDialog.Owner = this;
			}
			messageDialog.ShowDialog();
		}

		private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			TranslationUtil.Instance.TranslatorInstance.Translate(this);

			if (_showInstructions)
			{
				_showInstructions = false;
				var instructionsWindow = new InstructionsWindow();
				if (WindowState != WindowState.Minimized)
				{
					instructionsWindow.Owner = this;
				}
				instructionsWindow.ShowDialog();
			}
		}

		/// <summary>
		/// F1 opens help from anywhere in the window.
		/// </summary>
		private void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				ShowHelp();
			}
		}

		private void MainWindow_OnClosing(object sender, CancelEventArgs e)
		{
			if (ViewModel.IsRunning)
			{
				ViewModel.StopHotFolderCommand.Execute(null);
			}
		}
	}
}
