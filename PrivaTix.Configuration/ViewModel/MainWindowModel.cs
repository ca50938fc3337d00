/*
 * Runs the main window: it holds the view model shown in the content area plus the window title,
 * header text and header symbol path, all raising PropertyChanged for binding. Other view models
 * drive it only through named messenger commands: "cmdSetCurrentContentByName" and
 * "cmdSetCurrentContent" swap the content, and the "cmdSetHeader…" messages set title and symbol
 * together. The constructor's order matters: it registers the handlers, loads user settings,
 * points SymbolFactory and Translator at their files, loads images and translations in the user's
 * language, and only then sets the main menu header, which looks these up.
 */
using PrivaTix.Common.Configs;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.SymbolFactory;
using PrivaTix.Mvvm.Translations;
using PrivaTix.Mvvm.ViewModel;
using System.IO;
using System.Reflection;
using PrivaTix.Common.Helper;

namespace PrivaTix.Configuration.ViewModel
{
    /// <summary>
    /// ViewModel für das Hauptfenster
    /// </summary>
    [Locator("MainWindow")]
    public class MainWindowModel : ViewModelBase
    {
        /// <summary>
        /// The view model shown in the content area of the main window
        /// </summary>
        private ViewModelBase currentViewData;

        /// <summary>
        /// Gets or sets the DetailView Type and data
        /// </summary>
        public ViewModelBase CurrentDetailData
        {
            get
            {
                return this.currentViewData;
            }

            set
            {
                // do nothing if view does not change
                if (this.currentViewData == value)
                {
                    return;
                }

                this.currentViewData = value;
                RaisePropertyChanged("CurrentDetailData");
            }
        }

        private RelayCommand cmdInitViewModel;
        private string windowTitle;
        private string header;
        private string headerSymbolPath;

        /// <summary>
        /// Backing field for UserSettings; it stays null until the getter first reads it.
        /// </summary>
        private UserSettings mUserSettings;

        public UserSettings UserSettings 
        {
            get
            {
                // Lazy creation lets the constructor call UserSettings.LoadUserSettings() without
                // creating the object first.
                if (this.mUserSettings == null)
                {
                    this.mUserSettings = new UserSettings();
                }
                return this.mUserSettings;
            }
            set
            {
                // Assigning the instance it already holds raises no PropertyChanged.
                if (this.mUserSettings != value)
                {
                    this.mUserSettings = value;
                    RaisePropertyChanged("UserSettings");
                }
            }

        }

        /// <summary>
        /// Gets the InitViewModelCommand which is called at the InitViewModelEvent
        /// </summary>
        public System.Windows.Input.ICommand InitViewModelCommand
        {
            get
            {
                if (this.cmdInitViewModel == null)
                {
                    // Created once and cached, so every read returns the same command instance.
                    this.cmdInitViewModel = new RelayCommand(this.InitViewModel);
                }

                return this.cmdInitViewModel;
            }
        }

        public string WindowTitle
        {
            get
            {
                return this.windowTitle;
            }
            set
            {
                // Null and empty both fall back to the fixed title. PropertyChanged is raised on
                // every set, even when the value is unchanged.
                if ((string.IsNullOrEmpty(value)))
                {
                    this.windowTitle = "PrivaTix Konfiguration";
                }
                else
                {
                    this.windowTitle = value;
                }
                RaisePropertyChanged("WindowTitle");
            }
        }

        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                if ((string.IsNullOrEmpty(value)))
                {
                    this.header = "PrivaTix Konfiguration";
                }
                else
                {
                    this.header = value;
                }
                RaisePropertyChanged("Header");
            }
        }

        public string HeaderSymbolPath
        {
            get
            {
                return this.headerSymbolPath;
            }
            set
            {
                if ((string.IsNullOrEmpty(value)))
                {
                    // Null becomes string.Empty, so bindings on HeaderSymbolPath never receive
                    // null.
                    this.headerSymbolPath = string.Empty;
                }
                else
                {
                    this.headerSymbolPath = value;   
                }
                RaisePropertyChanged("HeaderSymbolPath");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindowModel()
        {
            // Message names are plain strings and must match the senders exactly;
            // ManageTextsViewModel, for example, sends "UserSettingsView" with
            // "cmdSetCurrentContentByName", then "cmdSetHeaderUserSettings".
            Messenger.Instance.Register(this, "cmdShowMainMenu", ShowMainMenu);
            Messenger.Instance.Register<string>(this, "cmdSetCurrentContentByName", SetCurrentContentByName);
            Messenger.Instance.Register<ViewModelBase>(this, "cmdSetCurrentContent", SetCurrentContent);
            Messenger.Instance.Register(this, "cmdSetHeaderMainMenu", SetHeaderMainMenu);
            Messenger.Instance.Register(this, "cmdSetHeaderManageEMailAccounts", SetHeaderManageEMailAccounts);
            Messenger.Instance.Register(this, "cmdSetHeaderEditEMailAccount", SetHeaderEditEMailAccount);
            Messenger.Instance.Register(this, "cmdSetHeaderAddEMailAccount", SetHeaderAddEMailAccount);
            // This message name is shorter than the handler's name: "cmdSetHeaderUserSettings"
            // runs SetHeaderUserSettingsMenu.
            Messenger.Instance.Register(this, "cmdSetHeaderUserSettings", SetHeaderUserSettingsMenu);

            Messenger.Instance.Register(this, "cmdSetHeaderManageTexts", SetHeaderManageTexts);
            Messenger.Instance.Register(this, "cmdSetHeaderManageSymbols", SetHeaderManageSymbols);
            Messenger.Instance.Register(this, "cmdSetHeaderFontAndLanguageSettings", SetHeaderFontAndLanguageSettings);

            // Must run before Translator.LoadTranslations below, which reads
            // UserSettings.Language.
            UserSettings.LoadUserSettings();

            // Symbols and translations are both resolved against the entry assembly's directory
            // plus a config path from UserDataStorageHelper.
            SymbolFactory.ApplicationFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            SymbolFactory.FilePath = UserDataStorageHelper.GetConfigSymbolsPath();
            SymbolFactory.LoadImages();

            Translator.ApplicationFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            Translator.FilePath = UserDataStorageHelper.GetConfigTranslationsPath();

            // The Language value is passed as its enum name through ToString().
            Translator.LoadTranslations(UserSettings.Language.ToString());

            Translator.DefaultLanguage = "en";

            // Placed last because SetHeaderMainMenu looks up keys in Translations and Symbols.
            SetHeaderMainMenu();

        }

        /// <summary>
        /// Each SetHeader* method pairs one translation key with one symbol key. The text goes
        /// through SetWindowTitle, which sets both WindowTitle and Header, and the symbol goes to
        /// HeaderSymbolPath.
        /// </summary>
        public void SetHeaderMainMenu()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.Common.MainWindow.Title"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.MainMenuView.HeaderSymbol"]);
        }

        public void SetHeaderManageEMailAccounts()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.MainMenuView.ManageEMailAccounts"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.MainMenuView.EMailAccounts"]);
        }

        public void SetHeaderEditEMailAccount()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.ManageEMailAccountsView.EditEMailAccount"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.ManageEMailAccountsView.EditEMailAccount"]);
        }

        public void SetHeaderAddEMailAccount()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.ManageEMailAccountsView.AddEMailAccount"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.ManageEMailAccountsView.AddEMailAccount"]);
        }

        public void SetHeaderUserSettingsMenu()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.MainMenuView.UserSettings"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.MainMenuView.GraficSettings"]);         
        }

        public void SetHeaderManageTexts()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.UserSettingsView.Texts"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.UserSettings.Texts"]);
        }

        public void SetHeaderManageSymbols()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.UserSettingsView.Symbols"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.UserSettings.Symbols"]);
        }

        public void SetHeaderFontAndLanguageSettings()
        {
            SetWindowTitle(this.Translations["PrivaTix.Config.UserSettingsView.FontSettings"]);
            SetWindowSymbol(this.Symbols["PrivaTix.Config.UserSettings.FontSettings"]);
        }

        /// <summary>
        /// Action to set the current detail Data to the MainMenuView model
        /// </summary>        
        private void ShowMainMenu()
        {
            // The 'as' cast yields null when the located object is not a ViewModelBase, which
            // clears the content area.
            this.CurrentDetailData = ObjectLocator.Current["MainMenuView"] as ViewModelBase;
        }

        /// <summary>
        /// Action to show the main menu when the view model is initialized
        /// </summary>        
        private void InitViewModel()
        {
            // Runs when InitViewModelCommand executes, so the main menu appears without any
            // message being sent.
            this.ShowMainMenu();
        }

        private void SetCurrentContentByName(string viewModelName)
        {
            // Serves "cmdSetCurrentContentByName": the string sent, such as "UserSettingsView", is
            // used as the ObjectLocator key.
            this.CurrentDetailData = ObjectLocator.Current[viewModelName] as ViewModelBase;
        }

        private void SetCurrentContent(ViewModelBase viewModel)
        {
            // Serves "cmdSetCurrentContent", which passes an instance directly instead of a
            // locator name.
            this.CurrentDetailData = viewModel;
        }

        private void SetWindowTitle(string windowTitle)
        {
            // Example: for "Texts", WindowTitle becomes "PrivaTix Konfiguration - Texts" and
            // Header becomes "Texts". An empty translation still keeps the prefix, while Header
            // falls back to the fixed title.
            this.WindowTitle = "PrivaTix Konfiguration - " + windowTitle;
            this.Header = windowTitle;
        }

        private void SetWindowSymbol(string symbolPath)
        {
            // The HeaderSymbolPath setter turns null into an empty string.
            this.HeaderSymbolPath = symbolPath;
        }
    }
}
