/*
 * The main window's view model, created once by the locator under "MainWindow". Its constructor
 * first registers Messenger handlers that let other view models change the shown content, either
 * by locator name or by instance, and change the header. It then loads the user settings, the
 * symbol pictures and the translations. The texts must be loaded before the first SetHeader call,
 * because a key the Translator has not loaded comes back as the key itself.
 */
using System;
using System.Windows.Input;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Helper;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.SymbolFactory;
using PrivaTix.Mvvm.Translations;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.ViewModel
{
    /// <summary>
    /// ViewModel of the main window: the shown view model, the title and the header.
    /// </summary>
    [Locator("MainWindow")]
    public class MainWindowModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Every "cmdSetHeader" + name message sets the text "PrivaTix.MainWindow.Header." + name.
        /// </summary>
        private static readonly string[] headerNames =
        {
            "MainMenu", "EMailsMenu", "ContactsMenu",
            "ReceivedEMails", "DraftEMails", "SentEMails", "DeletedEMails",
            "ReadEMail", "WriteEMail", "ReplyEMail", "ReplyAllEMail", "ForwardEMail", "SelectContacts",
            "AddContact", "EditContact", "DeleteContact", "EditContacts", "DeleteContacts"
        };

        private ViewModelBase currentViewData;
        private RelayCommand cmdInitViewModel;
        private string windowTitle = "PrivaTix";
        private string header = "PrivaTix";

        #endregion

        #region Konstruktoren & Destruktoren & Initialisierung

        public MainWindowModel()
        {
            // Messenger never unregisters, so these handlers last for the whole run. A second
            // MainWindowModel would also receive every message.
            Messenger.Instance.Register<string>(this, "cmdSetCurrentContentByName", SetCurrentContentByName);
            Messenger.Instance.Register<ViewModelBase>(this, "cmdSetCurrentContent", SetCurrentContent);

            foreach (string name in headerNames)
            {
                string key = "PrivaTix.MainWindow.Header." + name;
                // Each handler captures its own key: for "AddContact" the token is
                // "cmdSetHeaderAddContact" and the key is "PrivaTix.MainWindow.Header.AddContact".
                Messenger.Instance.Register(this, "cmdSetHeader" + name, () => SetHeader(key));
            }

            // The language passed to LoadTranslations is read from the settings.
            UserSettings userSettings = new UserSettings();
            userSettings.LoadUserSettings();

            string programPath = AppDomain.CurrentDomain.BaseDirectory;

            // Both loaders read the static paths set just before them, so these assignments must
            // come before each Load call.
            SymbolFactory.ApplicationFilePath = programPath;
            SymbolFactory.FilePath = UserDataStorageHelper.GetSymbolsPath();
            SymbolFactory.LoadImages();

            Translator.ApplicationFilePath = programPath;
            Translator.FilePath = UserDataStorageHelper.GetTranslationsPath();
            // If the user's language is "de" and a key has only an "en" text, the English text is
            // shown; if it has neither, the key itself is shown.
            Translator.DefaultLanguage = "en";
            // The language's ToString text is matched against the child element names of each
            // Translation entry.
            Translator.LoadTranslations(userSettings.Language.ToString());

            // Sets both Header and WindowTitle.
            SetHeader("PrivaTix.MainWindow.Header.MainMenu");
        }

        #endregion

        #region Properties

        /// <summary>
        /// The view model shown in the content area; its DataTemplate picks the view.
        /// </summary>
        public ViewModelBase CurrentDetailData
        {
            get { return this.currentViewData; }
            set
            {
                // Setting the same instance again raises no PropertyChanged.
                if (this.currentViewData != value)
                {
                    this.currentViewData = value;
                    RaisePropertyChanged("CurrentDetailData");
                }
            }
        }

        public string WindowTitle
        {
            get { return this.windowTitle; }
            set
            {
                // Unlike CurrentDetailData, WindowTitle and Header notify on every set, even when
                // the value is unchanged.
                this.windowTitle = value;
                RaisePropertyChanged("WindowTitle");
            }
        }

        public string Header
        {
            get { return this.header; }
            set
            {
                this.header = value;
                RaisePropertyChanged("Header");
            }
        }

        #endregion

        #region Standard ICommands (Click und Return)

        /// <summary>
        /// Run by the window once it has loaded: shows the main menu.
        /// </summary>
        public ICommand InitViewModelCommand
        {
            get
            {
                // The window runs this on Loaded, after the constructor has registered the
                // handlers and loaded the texts.
                if (this.cmdInitViewModel == null)
                    this.cmdInitViewModel = new RelayCommand(() => SetCurrentContentByName("MainMenuView"));

                return this.cmdInitViewModel;
            }
        }

        #endregion

        #region Private Methoden

        private void SetCurrentContentByName(string viewModelName)
        {
            // A name no class carries, or a class that is not a ViewModelBase, gives null, which
            // empties the content area.
            this.CurrentDetailData = ObjectLocator.Current[viewModelName] as ViewModelBase;
        }

        private void SetCurrentContent(ViewModelBase viewModel)
        {
            this.CurrentDetailData = viewModel;
        }

        private void SetHeader(string key)
        {
            this.Header = Translations[key];
            // The title follows the translated header: a header text of "Contacts" gives "PrivaTix
            // - Contacts".
            this.WindowTitle = "PrivaTix - " + this.Header;
        }

        #endregion
    }
}
