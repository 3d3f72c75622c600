/*
 * Hides the main window from the taskbar while it is minimized and shows a tray icon instead. The
 * tray icon lets the user restore the window, start or stop the hot folder through the view
 * model's commands, or exit. Enable hooks the window's StateChanged event; the icon and its
 * context menu are created on the first state change and reused after that. The icon image follows
 * the view model's IsRunning flag.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using HotFolder.Properties;
using HotFolder.Windows;

namespace HotFolder
{
	public static class MinimizeToTray
	{
		
		public static MinimizeToTrayInstance Enable(MainWindow window, bool balloonShown = false)
		{
			return new MinimizeToTrayInstance(window, balloonShown);
		}

		public class MinimizeToTrayInstance
		{
			private readonly MainWindow _window;
			/// <summary>
			/// Once this is true, the minimized balloon is not shown again; Enable can pass true to
			/// suppress it from the start.
			/// </summary>
			private bool _balloonShown;
			private ContextMenu _contextMenu;
			private NotifyIcon _notifyIcon;

			public MinimizeToTrayInstance(MainWindow window, bool balloonShown)
			{
				_window = window;
				_window.StateChanged += HandleStateChanged;
				_balloonShown = balloonShown;
			}

			private void menuItemExit_Click(object sender, EventArgs e)
			{
				_window.Close();
				_notifyIcon.Dispose();
			}

			void menuItemStart_Click(object sender, EventArgs e)
			{
				_window.ViewModel.StartHotFolderCommand.Execute(null);
				// The icon is updated at once, because otherwise it would refresh only on the next
				// state change.
				_notifyIcon.Icon = Resources.HotFolder;
			}

			void menuItemStop_Click(object sender, EventArgs e)
			{
				_window.ViewModel.StopHotFolderCommand.Execute(null);
				_notifyIcon.Icon = Resources.HotFolder_dark;
			}

			void menuItemOpen_Click(object sender, EventArgs e)
			{
				_window.WindowState = WindowState.Normal;
			}

			void HandleStateChanged(object sender, EventArgs e)
			{
				if (_notifyIcon == null)
				{
					_notifyIcon = new NotifyIcon();
					_notifyIcon.BalloonTipClicked += HandleNotifyIconOrBalloonClicked;
					_notifyIcon.DoubleClick += HandleNotifyIconOrBalloonClicked;

					// This single item is replaced, since ContextMenu_Popup rebuilds every item
					// each time the menu opens.
					var menuItem = new MenuItem { Index = 0, Text = TranslationUtil.Instance.GetTranslation("MinimizeToTray", "Open", "Open HotFolder") };
					menuItem.Click += menuItemOpen_Click;
					
					_contextMenu = new ContextMenu(new[] { menuItem });
					_contextMenu.Popup += ContextMenu_Popup;
					_notifyIcon.ContextMenu = _contextMenu;
				}
				_notifyIcon.Icon = _window.ViewModel.IsRunning ? Resources.HotFolder : Resources.HotFolder_dark;
				_notifyIcon.Text = _window.Title;
				bool minimized = _window.WindowState == WindowState.Minimized;
				_window.ShowInTaskbar = !minimized;
				// The tray icon is visible only while the window is minimized; restoring the
				// window hides the icon and puts the window back in the taskbar.
				_notifyIcon.Visible = minimized;
				if (minimized && !_balloonShown)
				{
					// 1000 is the balloon timeout in milliseconds.
					_notifyIcon.ShowBalloonTip(1000, "HotFolder", TranslationUtil.Instance.GetTranslation("MinimizeToTray", "BalloonText", "HotFolder is now minimized."), ToolTipIcon.Info);
					_balloonShown = true;
				}
			}

			private void ContextMenu_Popup(object sender, EventArgs e)
			{
				// Items are rebuilt on each popup so that the Start/Stop entry and its handler
				// match the current IsRunning state.
				_contextMenu.MenuItems.Clear();

				var menuItemOpen = new MenuItem { Index = 0, Text = TranslationUtil.Instance.GetTranslation("MinimizeToTray", "Open", "Open HotFolder") };
				menuItemOpen.Click += menuItemOpen_Click;
				_contextMenu.MenuItems.Add(menuItemOpen);

				var menuItemStartStop = new MenuItem {Index = 1};
				if (_window.ViewModel.IsRunning)
				{
					menuItemStartStop.Text = TranslationUtil.Instance.GetTranslation("MinimizeToTray", "Stop", "Stop");
					menuItemStartStop.Click += menuItemStop_Click;
				}
				else
				{
					menuItemStartStop.Text = TranslationUtil.Instance.GetTranslation("MinimizeToTray", "Start", "Start");
					menuItemStartStop.Click += menuItemStart_Click;
				}
				_contextMenu.MenuItems.Add(menuItemStartStop);

				var menuItemExit = new MenuItem { Index = 2, Text = TranslationUtil.Instance.GetTranslation("MinimizeToTray", "Exit", "Exit") };
				menuItemExit.Click += menuItemExit_Click;
				_contextMenu.MenuItems.Add(menuItemExit);
			}

			void HandleNotifyIconOrBalloonClicked(object sender, EventArgs e)
			{
				_window.WindowState = WindowState.Normal;
			}

			public void UpdateWindowState()
			{
				// Refreshes the icon, tooltip and visibility without a real StateChanged event;
				// the handler ignores its sender and arguments.
				HandleStateChanged(null, null);
			}
		}
	}
}
