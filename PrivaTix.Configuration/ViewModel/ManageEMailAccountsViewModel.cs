/*
 * Lists the stored e-mail accounts, each wrapped in an EditEMailAccountViewModel, and offers add,
 * edit and delete. One EMailAccountConfig, pointed at the user's account config path in the
 * constructor, is handed to every editor view model, so accounts an editor saves land in the same
 * store. The list is rebuilt from that config by LoadEMailAccounts. This happens on the first read
 * of EMailAccountList, on Show, after a delete, and whenever an editor sends
 * cmdUpdateEMailAccountList. EMailAccounts exposes the list through a CollectionViewSource sorted
 * by account type for binding.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.Configuration.ViewModel {
    [LocatorAttribute("ManageEMailAccountsView")]
    public class ManageEMailAccountsViewModel : ViewModelBase {

        #region Properties
        /// <summary>
        /// Created once in the constructor, where its FilePath is set before any load can run.
        /// </summary>
        private EMailAccountConfig mEMailAccountConfig;

        private ObservableCollection<EditEMailAccountViewModel> mEMailAccountList;
        public ObservableCollection<EditEMailAccountViewModel> EMailAccountList {
            get {
                // Creating the collection loads the accounts on first read.
                if (mEMailAccountList == null) {
                    mEMailAccountList = new ObservableCollection<EditEMailAccountViewModel>();
                    LoadEMailAccounts();
                }
                return mEMailAccountList;
            }
        }

        private EditEMailAccountViewModel mCurrentSelectedEMailAccount;
        public EditEMailAccountViewModel CurrentSelectedEMailAccount {
            get {
                // Falls back to the first entry whenever nothing is selected. For example, with
                // three accounts and a null selection, reading the property stores and returns
                // entry 0, so after a reload the first account becomes selected. The field
                // mEMailAccountList is read directly, so EMailAccountList or LoadEMailAccounts
                // must have created it first.
                if (mEMailAccountList.Count > 0 && mCurrentSelectedEMailAccount == null) {
                    mCurrentSelectedEMailAccount = mEMailAccountList[0];
                }
                return mCurrentSelectedEMailAccount;
            }

            set {
                if (mCurrentSelectedEMailAccount != value) {
                    mCurrentSelectedEMailAccount = value;
                    RaisePropertyChanged("CurrentSelectedEMailAccount");
                }
            }
        }

        /// <summary>
        /// A single CollectionViewSource instance is reused for every read.
        /// </summary>
        private CollectionViewSource  mEMailAccounts = new CollectionViewSource();
        public CollectionViewSource EMailAccounts {
            get {
                // Each read reassigns the source and rebuilds the only sort description: ascending
                // by the EMailAccount.AccountType property path of each entry. Reading
                // EMailAccountList here can trigger the first load.
                mEMailAccounts.Source = EMailAccountList;
                mEMailAccounts.SortDescriptions.Clear();
                mEMailAccounts.SortDescriptions.Add(new SortDescription("EMailAccount.AccountType", ListSortDirection.Ascending));
                return mEMailAccounts;
            }
        }
        #endregion


        #region Commands

        #region ManageEMailAccountsViewModel
        /// <summary>
        /// Registering LoadEMailAccounts as the handler for cmdUpdateEMailAccountList lets editors
        /// trigger a reload after they save or close.
        /// </summary>
        public ManageEMailAccountsViewModel() {
            mEMailAccountConfig = new EMailAccountConfig();
            mEMailAccountConfig.FilePath = UserDataStorageHelper.GetAccountConfigPath();
            Messenger.Instance.Register(this, "cmdUpdateEMailAccountList", LoadEMailAccounts);
        }
        #endregion

        #region EMailAccountSelectedCommand
        private RelayCommand<EditEMailAccountViewModel> cmdEMailAccountSelected;
        public ICommand EMailAccountSelectedCommand {
            get {
                if (cmdEMailAccountSelected == null) {
                    // The command parameter becomes the selection. A null parameter clears it,
                    // though the getter then falls back to the first entry again.
                    cmdEMailAccountSelected = new RelayCommand<EditEMailAccountViewModel>(delegate(EditEMailAccountViewModel parameter) {
                        CurrentSelectedEMailAccount = parameter;
                    });
                }

                return cmdEMailAccountSelected;
            }
        }
        #endregion


        #region ShowMainMenu
        private RelayCommand cmdShowMainMenu;
        public ICommand ShowMainMenuCommand {
            get {
                if (cmdShowMainMenu == null) {
                    cmdShowMainMenu = new RelayCommand(ShowMainMenu);
                }
                return cmdShowMainMenu;
            }
        }

        /// <summary>
        /// Navigation back to the main menu: content first, then header.
        /// </summary>
        private void ShowMainMenu() {
            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderMainMenu");
        }
        #endregion
        

        #region AddEMailAccountCommand
        private RelayCommand cmdAddEMailAccount;
        public ICommand AddEMailAccountCommand {
            get {
                if (cmdAddEMailAccount == null) {
                    cmdAddEMailAccount = new RelayCommand(AddEMailAccount);
                }
                return cmdAddEMailAccount;
            }
        }

        /// <summary>
        /// A fresh EMailAccount is wrapped with the shared config, and the editor's Show registers
        /// it for undo and displays it. ShowCmd is built lazily and so is not null here. The add
        /// header is sent from this method because the editor's Show only switches content.
        /// </summary>
        private void AddEMailAccount() {
            EditEMailAccountViewModel viewModel = new EditEMailAccountViewModel(new EMailAccount(), mEMailAccountConfig);
            if (viewModel.ShowCmd != null) {
                viewModel.ShowCmd.Execute(null);
                Messenger.Instance.Send("cmdSetHeaderAddEMailAccount");
            }

        }
        #endregion


        #region ShowCommand
        private RelayCommand cmdShow;
        public ICommand ShowCommand {
            get {
                if (cmdShow == null) {
                    cmdShow = new RelayCommand(Show);
                }
                return cmdShow;
            }
        }

        /// <summary>
        /// The view is displayed and its header set before the list is reloaded from the config
        /// file, so returning here always shows the stored state.
        /// </summary>
        private void Show() {
            Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");
            Messenger.Instance.Send("cmdSetHeaderManageEMailAccounts");
            LoadEMailAccounts();
        }

        /// <summary>
        /// Läd eine vorhandene Konfiguration und füllt die Liste der E-Mail Konten
        /// </summary>
        public void LoadEMailAccounts() {
            // Cleared first so that a failed load leaves an empty list rather than stale entries;
            // the selection is reset too, since the list is refilled with new view models.
            if (mEMailAccountList == null) {
                mEMailAccountList = new ObservableCollection<EditEMailAccountViewModel>();
            }
            mEMailAccountList.Clear();
            CurrentSelectedEMailAccount = null;
            // Entries are added only when the config exists and loading reports success. Each
            // account gets its own new editor view model sharing this config. Raising
            // EMailAccounts makes bindings reread that property, which reapplies source and sort.
            if (mEMailAccountConfig != null && mEMailAccountConfig.LoadEMailAccountConfig()) {
                foreach (EMailAccount item in mEMailAccountConfig.EMailAccounts) {
                    mEMailAccountList.Add(new EditEMailAccountViewModel(item, mEMailAccountConfig));
                }

                RaisePropertyChanged("EMailAccounts");
            }
        }
        #endregion


        #region DeleteEMailAccountCommand
        private RelayCommand cmdDeleteEMailAccount;
        public ICommand DeleteEMailAccountCommand {
            get {
                if (cmdDeleteEMailAccount == null) {
                    cmdDeleteEMailAccount = new RelayCommand(DeleteEMailAccount);
                }
                return cmdDeleteEMailAccount;
            }
        }

        /// <summary>
        /// Deleting needs both a selection and a Yes answer. The config removes the account and the
        /// list is rebuilt, which also resets the selection. Without a selection, only the
        /// NonSelectedDialog text is shown.
        /// </summary>
        private void DeleteEMailAccount() {
            if (CurrentSelectedEMailAccount != null) {
                string messageBoxText = this.Translations["PrivaTix.Config.ManageEMailAccountsView.DeleteDialog.Text"];
                string caption = this.Translations["PrivaTix.Config.ManageEMailAccountsView.DeleteDialog.Header"];
                MessageBoxButton button = MessageBoxButton.YesNo;
                MessageBoxImage icon = MessageBoxImage.Question;

                if (MessageBox.Show(messageBoxText, caption, button, icon) == MessageBoxResult.Yes) {
                    this.mEMailAccountConfig.DeleteEMailAccount(CurrentSelectedEMailAccount.EMailAccount);
                    LoadEMailAccounts();
                }
            }
            else {
                string messageBoxText = this.Translations["PrivaTix.Config.ManageEMailAccountsView.NonSelectedDialog.Text"];
                string caption = this.Translations["PrivaTix.Config.ManageEMailAccountsView.DeleteDialog.Header"];
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Exclamation;
                MessageBox.Show(messageBoxText, caption, button, icon);
            }
        }
        #endregion

        #region EditEMailAccountCommand
        private RelayCommand cmdEditEMailAccount;
        public ICommand EditEMailAccountCommand {
            get {
                if (cmdEditEMailAccount == null) {
                    cmdEditEMailAccount = new RelayCommand(EditEMailAccount);
                }
                return cmdEditEMailAccount;
            }
        }

        /// <summary>
        /// The selected entry's editor is opened through its ShowCmd once CanExecute allows it, and
        /// then the edit header is set. Without a selection the NonSelectedDialog text is shown,
        /// here with the EditDialog text as caption.
        /// </summary>
        private void EditEMailAccount() {
            if (CurrentSelectedEMailAccount != null) {
                if (CurrentSelectedEMailAccount.ShowCmd.CanExecute(null)) {
                    CurrentSelectedEMailAccount.ShowCmd.Execute(null);
                    Messenger.Instance.Send("cmdSetHeaderEditEMailAccount");
                }
            }
            else {
                string messageBoxText = this.Translations["PrivaTix.Config.ManageEMailAccountsView.NonSelectedDialog.Text"];
                string caption = this.Translations["PrivaTix.Config.ManageEMailAccountsView.EditDialog.Text"];
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Exclamation;
                MessageBox.Show(messageBoxText, caption, button, icon);
            }
        }
        #endregion
        #endregion
    }
}
