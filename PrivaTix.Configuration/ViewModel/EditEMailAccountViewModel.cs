/*
 * Drives editing of a single e-mail account with undo support, inside a content area that is
 * switched by messages. Show registers the account with UndoManager and posts this view model as
 * the current content. Saving and closing both unregister it later, so Show is meant to run first.
 * SaveEMailAccount validates the account and tests it through MailHelper, including an SMTP
 * connection. It then stores the account in the shared EMailAccountConfig and navigates back to
 * the account list, turning known failures into translated message boxes. CloseDialog rolls the
 * account back through UndoManager and returns to the list, asking first when there are unsaved
 * changes.
 */
using System.Windows;
using System.Windows.Input;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Exceptions;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.Undo;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.Configuration.ViewModel {
    [LocatorAttribute("EditEMailAccountView")]
    public class EditEMailAccountViewModel : UndoViewModel {

        #region Properties
        private RelayCommand cmdShow;
        
        /// <summary>
        /// Account under edit. Show quietly does nothing when it is null, while SaveEMailAccount
        /// and CloseDialog dereference it directly, so it must be set before either runs.
        /// </summary>
        private EMailAccount mEMailAccount;
        /// <summary>
        /// Store the account is added to on save. ManageEMailAccountsViewModel passes its own
        /// instance, so editor and list work on the same account configuration.
        /// </summary>
        private EMailAccountConfig mAccountConfig;

        public EMailAccountConfig EMailAccountConfig {
            get {
                return mAccountConfig;
            }

            set {
                if (mAccountConfig != value) {
                    mAccountConfig = value;
                }
            }
        }

        public EMailAccount EMailAccount {
            get {
                return mEMailAccount;
            }

            set {
                if (mEMailAccount != value) {
                    mEMailAccount = value;
                    RaisePropertyChanged("EMailAccount");
                }
            }
        }

        /// <summary>
        /// Used for both new and existing accounts; the list view model passes the same config
        /// instance in either case.
        /// </summary>
        public EditEMailAccountViewModel(EMailAccount account, EMailAccountConfig accountConfig) {
            this.EMailAccount = account;
            this.EMailAccountConfig = accountConfig;
        }

        public EditEMailAccountViewModel() {
        }

        /// <summary>
        /// Created on first read and reused afterwards, so the getter never returns null.
        /// </summary>
        public ICommand ShowCmd {
            get {
                if (cmdShow == null) {
                    cmdShow = new RelayCommand(Show);
                }
                return cmdShow;
            }
        }

        /// <summary>
        /// Registering the account with UndoManager before showing the editor is what lets
        /// CloseDialog later call Undo and Unregister for the same account. The message asks the
        /// host to display this view model.
        /// </summary>
        public void Show() {
            if (this.EMailAccount != null) {
                UndoManager.Instance.Register(this.EMailAccount);
                Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");
            }
        }
        #endregion

        
        #region Commands

        #region SaveEMailAccount

        private RelayCommand cmdSaveEMailAccount;
        public ICommand SaveEMailAccountCommand {
            get {
                if (cmdSaveEMailAccount == null) {
                    cmdSaveEMailAccount = new RelayCommand(SaveEMailAccount);
                }

                return cmdSaveEMailAccount;
            }
        }

        /// <summary>
        /// Only an account that has changes and passes Validate is tested and stored; otherwise the
        /// method returns without feedback and the editor stays open. CheckEMailAccount runs before
        /// ConnectSmtp, and the account is stored only if both return without an exception, so a
        /// failed check leaves the config untouched.
        /// </summary>
        public void SaveEMailAccount() {
            try {
                if (this.EMailAccount.HasChanges && this.EMailAccount.Validate()) {
                    MailHelper helper = new MailHelper();
                    helper.CheckEMailAccount(this.EMailAccount);
                    helper.ConnectSmtp(this.EMailAccount);

                    // HasChanges is cleared and LeaveMailOnServer is forced to false before the
                    // account is handed to the config, so every saved account is stored with
                    // LeaveMailOnServer off.
                    this.EMailAccount.HasChanges = false;
                    this.EMailAccount.LeaveMailOnServer = false;
                    this.EMailAccountConfig.AddEMailAccount(this.EMailAccount);
                    // Undo tracking for this account ends here. The three messages then reload the
                    // account list from the config, switch back to the list view and set its
                    // header, in that order.
                    UndoManager.Instance.Unregister(this.EMailAccount);
                    Messenger.Instance.Send("cmdUpdateEMailAccountList");
                    Messenger.Instance.Send<string>("ManageEMailAccountsView", "cmdSetCurrentContentByName");
                    Messenger.Instance.Send("cmdSetHeaderManageEMailAccounts");
                }
            }
            catch (EMailAccountInformationNullException e) {
                // Missing account details produce an informational box plus a warning log entry;
                // nothing has been stored at this point.
                MessageBox.Show(Translations["PrivaTix.Config.Common.Exceptions.EMailAccountInformationNullException.Text"],
                                Translations["PrivaTix.Config.Common.Exceptions.EMailAccountInformationNullException.Title"],
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);

                Logger.Warn("[SaveEMailAccount] EMailAccountInformationArgumentNull: " + e.Message);
            }
            catch (EMailAddressNotValidException e) {
                // The exception message is inserted into the translated text with string.Format,
                // so that translation is expected to carry a placeholder such as {0}.
                MessageBox.Show(string.Format(Translations["PrivaTix.Config.Common.Exceptions.EMailAddressNotValidException.Text"], e.Message),
                                Translations["PrivaTix.Config.Common.Exceptions.EMailAddressNotValidException.Title"],
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
                Logger.Warn("[SaveEMailAccount] Invalid E-Mail-Adress: " + e.Message);
            }
            catch (Limilabs.Client.ServerException e) {
                // Server errors are told apart by message text, compared case-insensitively by
                // upper-casing. An exact "AUTHENTICATION FAILED" gets the credentials box, and a
                // SocketException as inner exception gets the connection box. Anything else gets a
                // generic error box. Unlike the two handlers above, none of these cases is logged.
                if (e.Message != null && e.Message.ToUpper() == "AUTHENTICATION FAILED") {
                    MessageBox.Show(Translations["PrivaTix.Config.Common.AuthentificationFailed.Text"],
                                    Translations["PrivaTix.Config.Common.AuthentificationFailed.Title"],
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                }
                else if (e.InnerException is System.Net.Sockets.SocketException) {
                    MessageBox.Show(Translations["PrivaTix.Config.Common.SocketException.Text"],
                                    Translations["PrivaTix.Config.Common.SocketException.Title"],
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                }
                else {
                    MessageBox.Show(Translations["PrivaTix.Config.Common.Exception.Text"],
                                    Translations["PrivaTix.Config.Common.Exception.Title"],
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                }
            }
        }
        #endregion


        #region CloseViewCommand
        /// <summary>
        /// Created lazily on first read, like the other commands.
        /// </summary>
        private RelayCommand cmdClose;
        public ICommand CloseViewCommand {
            get {
                if (cmdClose == null) {
                    cmdClose = new RelayCommand(CloseDialog);
                }
                return cmdClose;
            }
        }

        /// <summary>
        /// Schließt den Dialog zum Bearbeiten der E-Mail-Konto-Einstellungen
        /// Zuvor werden durchgeführte Änderungen verworfen.
        /// </summary>
        private void CloseDialog() {
            // With unsaved changes the user must answer Yes before anything is discarded; on No
            // the method returns and the editor stays open. Without changes, the same undo,
            // unregister and navigation steps run directly.
            if (this.EMailAccount.HasChanges) {
                if (MessageBoxResult.Yes == MessageBox.Show(Translations["PrivaTix.Config.EditEMailAccountView.DlgChanges.Text"],
                                                            Translations["PrivaTix.Config.EditEMailAccountView.DlgChanges.Title"],
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question)) {
                    // Undo runs while the account is still registered, and Unregister follows it.
                    // The list is then reloaded, so it shows the reverted values.
                    UndoManager.Instance.Undo(EMailAccount);
                    UndoManager.Instance.Unregister(EMailAccount);
                    Messenger.Instance.Send("cmdUpdateEMailAccountList");
                    Messenger.Instance.Send<string>("ManageEMailAccountsView", "cmdSetCurrentContentByName");
                    Messenger.Instance.Send("cmdSetHeaderManageEMailAccounts");
                }
            }
            else {
                UndoManager.Instance.Undo(EMailAccount);
                UndoManager.Instance.Unregister(EMailAccount);
                Messenger.Instance.Send("cmdUpdateEMailAccountList");
                Messenger.Instance.Send<string>("ManageEMailAccountsView", "cmdSetCurrentContentByName");
                Messenger.Instance.Send("cmdSetHeaderManageEMailAccounts");
            }
        }
        #endregion
        #endregion
    }
}
