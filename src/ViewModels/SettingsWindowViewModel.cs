/*
 * Backs the settings window by copying a Settings object into bindable properties and an
 * observable hot folder list. The window adds, removes and selects folders through a collection
 * view, and SaveChangesToSettingsObject writes everything back. Assigning Settings triggers the
 * load. Changing DefaultPrinter re-checks that printer's autosave state through PdfCreator and
 * fills it into every folder that doesn't use a custom printer. Saving blanks disabled options,
 * runs a Validator over the list, and logs the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Data;
using taldario.DynamicTranslator;
using SystemInterface.IO;
using SystemWrapper.IO;
using NLog;

namespace HotFolder.ViewModels
{
    public class SettingsWindowViewModel : INotifyPropertyChanged
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private string _defaultPrinter;
        private Language _language;
        private LoggingLevel _loggingLevel;
        private bool _selectedPrinterHasValidAutosave;
        private string _selectedPrinterWarningMessage;
        private Settings.Settings _settings;
        private bool _startWithWindows;
        private string[] _pdfCreatorPrinters;

        /// <summary>
        /// The printer list is read here and read again only in RefreshPrinterList.
        /// </summary>
        public SettingsWindowViewModel(PdfCreator pdfCreator, ITranslationUtil translationUtil)
        {
            TranslationUtil = translationUtil;
            // This text stays until the first DefaultPrinter assignment replaces it through
            // CheckPrinterForAutoSave.
            SelectedPrinterWarningMessage = "Warning";
            HotFolderList = new ObservableCollection<Settings.HotFolderConfig>();
            // The default view tracks a current item, which GetCurrentItem, DeleteFolder and
            // CreateNewFolder rely on; other bindings to the same collection share this view.
            HotFolderListView = CollectionViewSource.GetDefaultView(HotFolderList);

            Directory = new DirectoryWrap();
            Languages = TranslationUtil.GetAvailableLanguages().ToList();

            PdfCreator = pdfCreator;
            PdfCreatorPrinters = PdfCreator.GetPDFCreatorPrinters().ToArray();
        }

        public SettingsWindowViewModel()
            : this(new PdfCreator(),
                HotFolder.TranslationUtil.Instance)
        {
        }

        public ICollectionView HotFolderListView { get; private set; }

        public ObservableCollection<Settings.HotFolderConfig> HotFolderList { get; set; }
        public IDirectory Directory { get; set; }
        public PdfCreator PdfCreator { get; set; }

        public bool StartWithWindows
        {
            get { return _startWithWindows; }
            set
            {
                _startWithWindows = value;
                RaisePropertyChanged("StartWithWindows");
            }
        }

        public string DefaultPrinter
        {
            get { return _defaultPrinter; }
            // Order matters: the autosave check runs against the new value, and only then is the
            // new printer pushed into folders without a custom printer.
            set
            {
                _defaultPrinter = value;
                RaisePropertyChanged("DefaultPrinter");
                CheckPrinterForAutoSave();
                UpdatePrinterInHotFolderConfigWithDefaultPrinter();
            }
        }

        /// <summary>
        /// Folders with their own printer keep it, while the others take the default. Raising a
        /// change for HotFolderListView makes bindings re-read the list, because HotFolderConfig
        /// raises no change events of its own.
        /// </summary>
        private void UpdatePrinterInHotFolderConfigWithDefaultPrinter()
        {
            foreach (var hotFolderConfig in HotFolderList)
            {
                if (!hotFolderConfig.UseCustomPrinter)
                    hotFolderConfig.CustomPrinter = DefaultPrinter;
            }
            RaisePropertyChanged("HotFolderListView");
        }

        public Language Language
        {
            get { return _language; }
            set
            {
                _language = value;
                RaisePropertyChanged("Language");
                // IndexOf returns -1 for null or an unlisted language, and
                // MoveCurrentToPosition(-1) places the view before its first item, so nothing is
                // selected.
                var index = Languages.IndexOf(value);
                CollectionViewSource.GetDefaultView(Languages).MoveCurrentToPosition(index);
            }
        }

        public IList<Language> Languages { get; set; }

        public LoggingLevel LoggingLevel
        {
            get { return _loggingLevel; }
            set
            {
                _loggingLevel = value;
                RaisePropertyChanged("LoggingLevel");
            }
        }

        public Array LoggingValues
        {
            get { return Enum.GetValues(typeof (LoggingLevel)); }
        }

        public Settings.Settings Settings
        {
            get
            {
                return _settings;
            }

            // Assigning runs UpdatePropertiesFromSettings, which adds the new settings' folders to
            // HotFolderList without clearing it.
            set
            {
                _settings = value;
                UpdatePropertiesFromSettings();
            }
        }

        public string[] PdfCreatorPrinters
        {
            get { return _pdfCreatorPrinters; }
            set
            {
                _pdfCreatorPrinters = value;
                RaisePropertyChanged("PdfCreatorPrinters");
            }
        }

        public bool SelectedPrinterHasValidAutosave
        {
            get { return _selectedPrinterHasValidAutosave; }
            set
            {
                _selectedPrinterHasValidAutosave = value;
                RaisePropertyChanged("SelectedPrinterHasValidAutosave");
            }
        }

        public string SelectedPrinterWarningMessage
        {
            get { return _selectedPrinterWarningMessage; }
            set
            {
                _selectedPrinterWarningMessage = value;
                RaisePropertyChanged("SelectedPrinterWarningMessage");
            }
        }

        public ITranslationUtil TranslationUtil { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// DefaultPrinter is set before the folder loop, so SetCustomPrinterToDefaultIfEmpty has a
        /// value to fill in. The same HotFolderConfig instances are added, so edits in the window
        /// change the Settings' objects directly.
        /// </summary>
        private void UpdatePropertiesFromSettings()
        {
            LoggingLevel = Settings.GeneralSettings.LoggingLevel;
            StartWithWindows = Settings.GeneralSettings.StartWithWindows;
            DefaultPrinter = Settings.GeneralSettings.DefaultPrinter;

            foreach (var hotFolderConfig in Settings.HotFolderConfigs)
            {
                SetCustomPrinterToDefaultIfEmpty(hotFolderConfig);
                HotFolderList.Add(hotFolderConfig);
            }

            if (HotFolderListView.CurrentItem == null)
                HotFolderListView.MoveCurrentToFirst();

            // A language name not among the available languages yields null, which leaves no
            // language selected and is skipped when saving.
            Language = Languages.FirstOrDefault(x => x.CommonName.Equals(Settings.GeneralSettings.Language));
        }

        private void SetCustomPrinterToDefaultIfEmpty(Settings.HotFolderConfig hotFolderConfig)
        {
            // Only an empty string counts as unset; HotFolderConfig's constructor and ReadValues
            // keep this string non-null.
            if (hotFolderConfig.CustomPrinter.Equals(""))
                hotFolderConfig.CustomPrinter = DefaultPrinter;
        }

        public void DeleteFolder(Settings.HotFolderConfig config)
        {
            HotFolderList.Remove(config);
            // After removal the selection returns to the first folder, or to no item if the list
            // is now empty.
            HotFolderListView.MoveCurrentToFirst();
        }

        public void CreateNewFolder(string name)
        {
            HotFolderList.Add(new Settings.HotFolderConfig { Name = name });
            // Selects the new folder. Name uniqueness is not checked here; CheckIfFolderNameExists
            // does that separately with a case-sensitive comparison.
            HotFolderListView.MoveCurrentToLast();
        }

        public bool CheckIfFolderNameExists(string name)
        {
            return HotFolderList.Any(hotFolderConfig => hotFolderConfig.Name.Equals(name));
        }

        public void SaveChangesToSettingsObject()
        {
            // Clearing runs before validation, so options that are switched off reach the
            // validator and Settings as empty strings.
            ClearUnusedSettings();
            var validator = new Validator(Directory);
            validator.ValidateHotFolderList(HotFolderList);

            // Settings receives a new List holding the same config objects, so later list edits
            // don't change Settings until the next save.
            Settings.HotFolderConfigs = HotFolderList.ToList();
            Settings.GeneralSettings.DefaultPrinter = DefaultPrinter;
            
            if(Language != null)
                Settings.GeneralSettings.Language = Language.CommonName;
            
            Settings.GeneralSettings.LoggingLevel = LoggingLevel;
            Settings.GeneralSettings.StartWithWindows = StartWithWindows;
            LogSettingsChanges();
        }

        private void LogSettingsChanges()
        {
            _logger.Debug("New settings saved.");
            _logger.Trace("DefaultPrinter:{0}", Settings.GeneralSettings.DefaultPrinter);
            _logger.Trace("Language:{0}", Settings.GeneralSettings.Language);
            _logger.Trace("LogLevel:{0}", Settings.GeneralSettings.LoggingLevel);
            _logger.Trace("StartWithWindows:{0}", Settings.GeneralSettings.StartWithWindows);

            foreach (var config in Settings.HotFolderConfigs)
            {
                _logger.Trace("HotFolders:");
                _logger.Trace("{0}: Path:{1}, Destination:{2}, Unprintable:{3}, UseCustomPrinter;{4}", config.Name,
                    config.HotFolderPath, config.DestinationPath, config.UnprintableFilesPath,
                    config.UseCustomPrinter);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Settings.HotFolderConfig GetCurrentItem()
        {
            return (Settings.HotFolderConfig)HotFolderListView.CurrentItem;
        }

        /// <summary>
        /// Starts from false and becomes true only when PdfCreator returns an empty warning for the
        /// current default printer. Settings are reloaded first, so the check reads PdfCreator's
        /// freshly loaded configuration.
        /// </summary>
        private void CheckPrinterForAutoSave()
        {
            SelectedPrinterHasValidAutosave = false;
            PdfCreator.ReloadSettings();

            SelectedPrinterWarningMessage = PdfCreator.GetPrinterWarningMessage(DefaultPrinter, TranslationUtil);
            if (SelectedPrinterWarningMessage.Equals(""))
                SelectedPrinterHasValidAutosave = true;
        }

        private void ClearUnusedSettings()
        {
            foreach (var hotFolderConfig in HotFolderList)
            {
                if (!hotFolderConfig.UseCustomPrinter)
                    hotFolderConfig.CustomPrinter = "";
                if (!hotFolderConfig.UseUnprintableFolder)
                    hotFolderConfig.UnprintableFilesPath = "";
            }
        }

        /// <summary>
        /// Refreshes the printer choices, then re-checks the default printer, since its autosave
        /// state may differ after the reload.
        /// </summary>
        public void RefreshPrinterList()
        {
            PdfCreatorPrinters = PdfCreator.GetPDFCreatorPrinters().ToArray();
            CheckPrinterForAutoSave();
        }
    }
}
