/*
 * Builds one folder watcher per configured hot folder, each wired to a PDF printer whose
 * completion events feed a shared print counter and a newest-first list of printed files.
 * InitHotFolders must run before Start can be enabled, because Start requires at least one
 * observer. Start and Stop toggle IsRunning, and each change of running state or of the folder
 * list re-evaluates all three commands, so Settings is greyed out while watching. The completion
 * handler counts with Interlocked and marshals list inserts through the dispatcher captured at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using HotFolder.Annotations;
using HotFolder.ErrorHandling;
using HotFolder.Factories;
using HotFolder.Settings;
using JetBrains.Annotations;
using NLog;

namespace HotFolder.ViewModels
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Captures the dispatcher of the constructing thread, so the view model must be created on
        /// the thread that owns the bound UI for PrintedFiles inserts to land there.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private bool _isRunning;
        /// <summary>
        /// Also incremented directly by PdfPrinter_PrintCompleted via Interlocked, not only through
        /// the property setter.
        /// </summary>
        private int _totalFilesPrinted;

        //default constructor needed for xaml instance
        public MainWindowViewModel() : this(HotFolder.TranslationUtil.Instance)
        {
        }

        public MainWindowViewModel(TranslationUtil translationUtil )
        {
            TranslationUtil = translationUtil;
            StartHotFolderCommand =
                new DelegateCommand(StartHotFolderExecute, StartHotFolderCanExecute);
            StopHotFolderCommand = new DelegateCommand(StopHotFolderExecute, StopHotFolderCanExecute);
            SettingsCommand = new DelegateCommand(SettingsExecute, SettingsCanExecute);
            PrintedFiles = new ObservableCollection<PrintCompletedEventArgs>();
            HotFolders = new List<HotFolderObserver>();
            HotFolderObserverFactory = new HotFolderObserverFactory();

            // Going through the setter raises PropertyChanged for the initial false state.
            IsRunning = false;
        }

        public List<HotFolderObserver> HotFolders { get; set; }
        public DelegateCommand StartHotFolderCommand { get; private set; }
        public DelegateCommand StopHotFolderCommand { get; private set; }
        public DelegateCommand SettingsCommand { get; private set; }

        public Action ShowSettingsAction { get; set; }
        public Action<string> ShowMessageDialogAction { get; set; }

        public ObservableCollection<PrintCompletedEventArgs> PrintedFiles { get; private set; }

        public HotFolderObserverFactory HotFolderObserverFactory { get; set; }


        public ITranslationUtil TranslationUtil { get; set; }

        public bool IsRunning
        {
            get { return _isRunning; }
            private set
            {
                _isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        public int TotalFilesPrinted
        {
            get { return _totalFilesPrinted; }
            set
            {
                _totalFilesPrinted = value;
                OnPropertyChanged("TotalFilesPrinted");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private bool SettingsCanExecute(object obj)
        {
            return !IsRunning;
        }

        private void SettingsExecute(object obj)
        {
            // ShowSettingsAction must be assigned by the view before this command can run, since
            // it is invoked without a null check.
            ShowSettingsAction();
        }

        /// <summary>
        /// Subscribed to every printer created in InitHotFolder. The increment works on the field
        /// directly, bypassing the setter, so PropertyChanged is raised explicitly. Inserting at
        /// index 0 keeps the most recent print at the top; Invoke blocks the caller until the
        /// dispatcher has run the insert.
        /// </summary>
        public void PdfPrinter_PrintCompleted(object sender, PrintCompletedEventArgs data)
        {
            Interlocked.Increment(ref _totalFilesPrinted);
            OnPropertyChanged("TotalFilesPrinted");
            _dispatcher.Invoke(new Action(() => { PrintedFiles.Insert(0, data); }));
        }

        private bool StartHotFolderCanExecute(object o)
        {
            // Stays disabled until InitHotFolders has produced at least one observer.
            return !IsRunning && HotFolders.Any();
        }

        private void StartHotFolderExecute(object o)
        {
            try
            {
                // Folders start in list order; if one throws, the folders after it are never
                // started.
                foreach (var hotfolder in HotFolders)
                {
                    hotfolder.StartWatching();
                    _logger.Debug("Starting HotFolder {0}", hotfolder.Name);
                }

                IsRunning = true;
                RaiseAllCanExecuteChanged();
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                // Only DirectoryNotFoundException is handled here; any other exception leaves
                // IsRunning false and propagates to the caller.
                _logger.Warn("Failed to start a HotFolder!");
                // The folders started before the failing one are stopped again.
                StopHotFolderExecute(null);
                // Turns the exception into a translated message shown through the view's dialog
                // action.
                var errorCodeInterpreter = new ErrorCodeInterpreter(TranslationUtil);
                ShowMessageDialogAction(errorCodeInterpreter.InterpretErrorsInException(e));
            }
        }

        private bool StopHotFolderCanExecute(object o)
        {
            return IsRunning;
        }

        private void StopHotFolderExecute(object o)
        {
            // StopWatching is called on every observer, including ones never started when reached
            // from the failed-start path.
            foreach (var hotfolder in HotFolders)
            {
                hotfolder.StopWatching();
            }
            IsRunning = false;

            _logger.Debug("all hotFolders stopped.");
            RaiseAllCanExecuteChanged();
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void InitHotFolders(Settings.Settings settings)
        {
            // One PdfCreator supplies the executable path shared by all printers.
            var pdfCreator = new PdfCreator();
            // Replaces the list rather than clearing it; an empty HotFolderConfigs leaves Start
            // disabled after the re-evaluation below.
            HotFolders = new List<HotFolderObserver>();
            foreach (var hotFolderConfig in settings.HotFolderConfigs)
            {
                InitHotFolder(hotFolderConfig, pdfCreator.PdfCreatorPath, settings.GeneralSettings.DefaultPrinter);
            }
            RaiseAllCanExecuteChanged();
        }

        private void InitHotFolder(HotFolderConfig hotFolderConfig, string pdfCreatorPath, string defaultPrinter)
        {
            string hotFolderPath = hotFolderConfig.HotFolderPath;
            string destinationPath = hotFolderConfig.DestinationPath;
            // Null is passed when the config disables the unprintable folder, even if a path is
            // stored.
            string unprintablePath = (hotFolderConfig.UseUnprintableFolder ? hotFolderConfig.UnprintableFilesPath : null);
                HotFolderObserver hotFolderObserver = HotFolderObserverFactory.BuildHotFolder(
                    hotFolderPath, destinationPath, unprintablePath);
                hotFolderObserver.Name = hotFolderConfig.Name;

                var pdfPrinter = new PdfPrinter(pdfCreatorPath, hotFolderConfig.Name);
                pdfPrinter.PrintCompleted += PdfPrinter_PrintCompleted;
                // Per-folder printer override; otherwise the default printer from the general
                // settings is used.
                pdfPrinter.PdfCreatorPrinter = hotFolderConfig.UseCustomPrinter
                                                   ? hotFolderConfig.CustomPrinter
                                                   : defaultPrinter;
                hotFolderObserver.Printer = pdfPrinter;
                HotFolders.Add(hotFolderObserver);

                // Logs the stored unprintable path even when it was not passed to the observer.
                _logger.Trace("Initialized HotFolder {0} with Path:{1}, Destination{2}, Unprintable{3}, UsingCustomPrinter:{4}", hotFolderConfig.Name, hotFolderConfig.HotFolderPath, hotFolderConfig.DestinationPath, hotFolderConfig.UnprintableFilesPath, hotFolderConfig.UseCustomPrinter);
        }

        /// <summary>
        /// Needed after each state change because the commands do not re-query their CanExecute
        /// predicates on their own.
        /// </summary>
        private void RaiseAllCanExecuteChanged()
        {
            StartHotFolderCommand.RaiseCanExecuteChanged();
            StopHotFolderCommand.RaiseCanExecuteChanged();
            SettingsCommand.RaiseCanExecuteChanged();
        }
    }
}
