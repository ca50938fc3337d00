/*
 * View model for the write-mail screen. It holds the mail being composed, an attachment list in
 * which each file path carries a selected flag, and the outgoing accounts to send from. It exposes
 * commands to pick contacts and files, record a WAV attachment through the Windows MCI interface,
 * send, save as draft and close. Show must run before the accounts view is read, because it loads
 * the account lists and then asks the shell, through Messenger, to display this view. Attachments
 * stay in the list until sending or closing copies the selected paths into the mail; after either,
 * the mail is set to null, so the next read starts a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Exceptions;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;
using Limilabs.Client;
using Microsoft.Win32;
using System.IO;
using IOPath = System.IO.Path;
using PrivaTix.Mvvm.Undo;
using System.Windows.Data;
using System.Net.Sockets;

namespace PrivaTix.ViewModel
{
    [Locator("WriteEMailView")]
    public class WriteEMailViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of EMail. It may be null, but the EMail getter replaces null with a new,
        /// empty mail.
        /// </summary>
        private EMail eMail;
        private RelayCommand cmdShow;
        private RelayCommand cmdChooseContact;
        private RelayCommand cmdAufnahmeStarten;
        private RelayCommand cmdAufnahmeStoppen;
        private RelayCommand cmdChooseAttachment;
        private RelayCommand cmdSendEMail;
        private RelayCommand cmdSaveDraft;
        private RelayCommand cmdCloseEMail;
        /// <summary>
        /// Toggles the selected flag of one attachment entry; built on first read of
        /// AttachmentSelectedCommand.
        /// </summary>
        private RelayCommand<BoolStringValue> cmdAttachmentSelected;

        /// <summary>
        /// Filled by Show with the plain outgoing accounts. Until Show has run, this field and
        /// mExchangeAccounts are null.
        /// </summary>
        private IList<EMailAccount> mAccounts;
        /// <summary>
        /// Filled by Show with the outgoing Exchange accounts; listed after mAccounts in
        /// EMailAccounts.
        /// </summary>
        private IList<EMailAccount> mExchangeAccounts;
        /// <summary>
        /// Name of the header message for this view; Show sets it to "cmdSetHeaderWriteEMail".
        /// </summary>
        private string cmdSetWindowTitle;

        /// <summary>
        /// Recording state shared by AufnahmeStarten and AufnahmeStoppen: 0 while no recording
        /// runs, 1 while the MCI alias "Som" is recording.
        /// </summary>
        private int started = 0;

        /// <summary>
        /// Every attachment candidate, as a path (Text) and a selected flag (Value). Only entries
        /// with Value true are copied into the mail when it is sent or closed.
        /// </summary>
        private ObservableCollection<BoolStringValue> mAttachments = new ObservableCollection<BoolStringValue>();
        /// <summary>
        /// Settings instance that Show and the HTMLEditor properties reload before each use, so
        /// changes made elsewhere are picked up.
        /// </summary>
        private UserSettings userSettings = new UserSettings();
        /// <summary>
        /// Screen that opened this one. Show, when no account exists, and CloseEMail both use it to
        /// choose where to navigate back.
        /// </summary>
        private ViewModelBase mParent;
       

        #region Constructor
        public WriteEMailViewModel()
        {
            // Reading EMail here runs the lazy getter, so a new empty mail is created and
            // registered with the undo manager before any mail is assigned.
            UndoManager.Instance.Register(EMail);
        }
        #endregion

        #region Properties
        public string CmdSetWindowTitle
        {
            get { return cmdSetWindowTitle; }
            set { cmdSetWindowTitle = value; }
        }

        /// <summary>
        /// Write-only. The view model is replaced only when a different instance is given.
        /// </summary>
        public ViewModelBase Parent
        {
            set
            {
                if (mParent != value)
                {
                    mParent = value;
                }
            }
        }

        public UserSettings UserSettings
        {
            get { return userSettings; }
        }

        /// <summary>
        /// The getter never returns null: after EMail = null, the next read creates and keeps a
        /// blank mail.
        /// </summary>
        public EMail EMail
        {
            get
            {
                if (eMail == null)
                {
                    eMail = new EMail();
                }

                return eMail;
            }

            set
            {
                // The attachment list is not cleared here. Each path of the incoming mail is
                // appended as a selected entry after any entries already in the list.
                eMail = value;

                if (eMail != null && eMail.Attachments != null && eMail.Attachments.Count > 0)
                {
                    foreach (string attachment in eMail.Attachments)
                    {
                        BoolStringValue a = new BoolStringValue();
                        a.Value = true;
                        a.Text = attachment;
                        AttachmentList.Add(a);
                        this.RaisePropertyChanged("IsSelected");
                    }

                    // Filling the list from an existing mail is not an edit, so the change flag is
                    // reset. Otherwise closing an unchanged draft would ask to save it again.
                    EMail.HasChanges = false;
                    this.RaisePropertyChanged("AttachmentList");
                }

            }
        }

        public CollectionView EMailAccounts
        {
            get
            {
                // A new view over the outgoing accounts, Exchange accounts included, is built on
                // every read.
                return new CollectionView(mAccounts.Concat(mExchangeAccounts).ToList());
            }
        }

        /// <summary>
        /// Height derived from the configured font size: a font size of 12 gives 12 + 25 = 37.
        /// </summary>
        public double MaxHeight
        {
            get { return Convert.ToInt32(userSettings.FontSize) + 25; }
        }
        #region Attachments

        /// <summary>
        /// The setter raises a change notification only when a different collection instance is
        /// assigned.
        /// </summary>
        public ObservableCollection<BoolStringValue> AttachmentList
        {
            get
            {
                return mAttachments;
            }
            set
            {
                if (mAttachments != value)
                {
                    mAttachments = value;
                    RaisePropertyChanged("AttachmentList");
                }
            }
        }

        #endregion

        #endregion

        #region Public
        public ICommand ShowCmd
        {
            get
            {
                if (cmdShow == null)
                    cmdShow = new RelayCommand(Show);

                return cmdShow;
            }
        }

        /// <summary>
        /// Entry point of the screen. It converts the content to plain text if the HTML editor is
        /// off, loads the outgoing accounts, and then either shows this view or, with no account at
        /// all, informs the user and returns to the caller's screen.
        /// </summary>
        public void Show()
        {
            if (EMail != null)
            {
                userSettings.LoadUserSettings();
                if (!userSettings.HtmlEditor)
                {
                    // With the plain-text editor chosen, HTML content is turned into text and the
                    // mail is marked non-HTML, so the text box never shows markup. Null content is
                    // left as it is.
                    HtmlToText t = new HtmlToText();
                    if (EMail.Content != null)
                        EMail.Content = t.Convert(EMail.Content);

                    EMail.IsHTML = false;
                }


                // Both lists must be assigned before EMailAccounts is read, since that property
                // concatenates them without a null check.
                mAccounts = UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.OUT);
                mExchangeAccounts = UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.OUTEXCHANGE);

                if (mAccounts.Count == 0 && mExchangeAccounts.Count == 0)
                {
                    if (MessageBox.Show(Translations["PrivaTix.WriteEMailView.NoSMTPConfigured.Text"], Translations["PrivaTix.WriteEMailView.NoSMTPConfigured.Title"], MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.OK)
                    {
                        // With no outgoing account, the view never opens. Navigation goes back to
                        // the opener's screen with the matching header, or to the main menu if the
                        // opener is neither a list nor a reading view.
                        if (this.mParent is EMailListViewModel)
                        {

                            Messenger.Instance.Send<ViewModelBase>(this.mParent, "cmdSetCurrentContent");
                            Messenger.Instance.Send("cmdSetHeaderDraftEMails");
                        }
                        else if (this.mParent is ReadEMailViewModel)
                        {
                            Messenger.Instance.Send<ViewModelBase>(this.mParent, "cmdSetCurrentContent");
                            Messenger.Instance.Send("cmdSetHeaderReadEMail");
                        }
                        else
                        {
                            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                            Messenger.Instance.Send("cmdSetHeaderMainMenu");
                        }
                    }
                }
                else
                {
                    // With no account chosen, the first outgoing account is preselected. HasChanges
                    // is reset so this default alone does not trigger the save-as-draft question.
                    if (EMail.EMailAccount == null && (mAccounts.Count > 0) | (mExchangeAccounts.Count > 0))
                    {
                        // Index 0 of the concatenated view is the first plain outgoing account if
                        // any exists, and otherwise the first Exchange account. With one plain and
                        // two Exchange accounts, the plain one is chosen.
                        EMail.EMailAccount = EMailAccounts.GetItemAt(0) as EMailAccount;
                        EMail.HasChanges = false;
                    }

                    // Messages are sent only after the default account is set, so the view first
                    // appears with an account already selected.
                    CmdSetWindowTitle = "cmdSetHeaderWriteEMail";
                    Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");
                    Messenger.Instance.Send("cmdSetHeaderWriteEMail");
                }
            }
        }
        #region Attachments

        /// <summary>
        /// Built on first read. The lambda looks up the passed entry in mAttachments and flips its
        /// selected flag; an entry not in the list is ignored. Flipping true to false excludes that
        /// file when selected paths are copied into the mail.
        /// </summary>
        public ICommand AttachmentSelectedCommand
        {
            get
            {
                if (cmdAttachmentSelected == null)
                    cmdAttachmentSelected = new RelayCommand<BoolStringValue>(
                        parameter =>
                        {
                            BoolStringValue a = parameter;
                            if (mAttachments.Contains(a))
                            {
                                mAttachments[mAttachments.IndexOf(a)].Value = !a.Value;
                            }
                        }
                        );

                return cmdAttachmentSelected;
            }
        }

        #endregion

        #region HTMLEditor JA
        /// <summary>
        /// Reloads the settings on every read and returns true when the HTML editor is configured;
        /// always the opposite of HTMLEditor_no.
        /// </summary>
        public bool HTMLEditor_yes
        {
            get
            {
                userSettings.LoadUserSettings();
                if (userSettings.HtmlEditor)                
                    return true;
                else
                    return false;
                
            }
        }
        #endregion

        #region HTMLEditor NEIN
        /// <summary>
        /// Reloads the settings on every read and returns true when the plain-text editor is
        /// configured.
        /// </summary>
        public bool HTMLEditor_no
        {
            get
            {
                userSettings.LoadUserSettings();
                if (userSettings.HtmlEditor)
                    return false;
                else
                    return true;

            }
        }
        #endregion

        #region Aufnhamestart
        /// <summary>
        /// True while started is 0, that is, while no recording is running.
        /// </summary>
        public bool Aufnahme_started
        {
            get
            {
                if (started == 0)
                { return true; }
                else
                { return false; }
            }
        }
        #endregion

        #region Aufnhamestop
        /// <summary>
        /// True while started is 1, that is, while the MCI alias is recording.
        /// </summary>
        public bool Aufnahme_stopped
        {
            get
            {
                if (started == 1)
                { return true; }
                else
                { return false; }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Built on first read; runs AufnahmeStarten.
        /// </summary>
        public ICommand AufnahmeStartenCmd
        {
            get
            {
                if (cmdAufnahmeStarten == null)
                    cmdAufnahmeStarten = new RelayCommand(AufnahmeStarten);

                return cmdAufnahmeStarten;
            }
        }

        /// <summary>
        /// Opens a new waveaudio device under the alias "Som" and starts recording into it. The
        /// alias is the only link to AufnahmeStoppen, which saves and closes the same device.
        /// </summary>
        private void AufnahmeStarten()
        {
            //Öffnet eine neue Audioschnittstelle
            int error = mciSendString("open new type waveaudio alias Som", null, 0, 0);
            // mciSendString returns 0 on success and an MCI error code otherwise. If opening
            // fails, nothing is open, so the method returns without a close.
            if (error != 0)
            {
                MessageBox.Show("Fehler beim öffnen des Streams", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            //Startet eine Aufnahme
            error = mciSendString("record Som", null, 0, 0);
            if (error != 0)
            {
                // The device opened, but recording could not start. The alias is closed so the
                // next attempt can open "Som" again.
                MessageBox.Show("Leider kein Aufnahmegerät verfügbar", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);
                mciSendString("close Som", null, 0, 0);
                return;
            }
            else
            {
                // Only a started recording switches state. Both flags are raised so bindings on
                // either property refresh together.
                started = 1;
                RaisePropertyChanged("Aufnahme_started");
                RaisePropertyChanged("Aufnahme_stopped");
            }
        }
        #endregion

        #region Aufnahmestoppen
        /// <summary>
        /// Built on first read; runs AufnahmeStoppen.
        /// </summary>
        public ICommand AufnahmeStoppenCmd
        {
            get
            {
                if (cmdAufnahmeStoppen == null)
                    cmdAufnahmeStoppen = new RelayCommand(AufnahmeStoppen);

                return cmdAufnahmeStoppen;
            }
        }

        /// <summary>
        /// Saves the running MCI recording as a WAV file in the folder for sent audio mails, closes
        /// the device, resets the recording state, and adds the file as a selected attachment if it
        /// holds audio.
        /// </summary>
        private void AufnahmeStoppen()
        {
            //Übergabestring
            StringBuilder dir = new StringBuilder(255);

            //Dateinamensgenerator
            string dName = "A" + DateTime.Now.ToString("yyMMddHHmmss") + ".wav";

            // Pfad in dem die Aufnahmen gespeichert werden sollen
            string path = UserDataStorageHelper.GetSentAudioEMailPath();

            //Orginales Format des Pfad drehen und in den ShortString-Pfad-Buffer schreiben
            GetShortPathName(path, dir, dir.Capacity);

            // Fehlerabfang
            int error = 0;


            //Stream in die Datei schreiben
            string shortFilePath = System.IO.Path.Combine(dir.ToString(), dName);
            // The save command string takes the path after a space, without quotes. The short
            // (8.3) form of the folder keeps the path free of spaces, so MCI reads it as one
            // argument.
            error = mciSendString("save Som " + shortFilePath, null, 0, 0);
            if (error != 0)
            {
                // A failed save is reported but does not stop the method. The device is still
                // closed and the state reset, so the user can record again.
                MessageBox.Show("Fehler beim speichern der Datei", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);

            }

            //Stream im Buffer schließen
            error = mciSendString("close Som", null, 0, 0);
            if (error != 0)
            {
                MessageBox.Show("Fehler beim schließen des Streams", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);

            }

            // Reset whatever the result of save and close, so the start action is offered again.
            started = 0;
            RaisePropertyChanged("Aufnahme_stopped");
            RaisePropertyChanged("Aufnahme_started");

            // The attachment path uses the long folder name. The short path built above names the
            // same folder and is used only in the MCI command.
            BoolStringValue recording = new BoolStringValue(); // BoolStringValue = Auswahl des Anhangs

            recording.Value = true;
            recording.Text = System.IO.Path.Combine(UserDataStorageHelper.GetSentAudioEMailPath(), dName);
            FileInfo file = new FileInfo(System.IO.Path.Combine(UserDataStorageHelper.GetSentAudioEMailPath(), dName));
            // A missing file means saving failed, and a WAV file with only its 44-byte header
            // holds no audio, so a file of that size or smaller means nothing was recorded; it is
            // deleted and not attached.
            if (!file.Exists || file.Length <= 44)
            {
                MessageBox.Show("Fehler beim aufnehmen. Bitte erneut probieren.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);
                // FileInfo.Delete does not throw when the file is absent, so this also covers the
                // case where saving wrote nothing.
                file.Delete();
                return;
            }

            // Appended as already selected, so a recording is sent unless the user deselects it.
            AttachmentList.Add(recording);
            this.RaisePropertyChanged("IsSelected");
        }
        #endregion



        /// <summary>
        /// Built on first read; runs ChooseContact.
        /// </summary>
        public ICommand ChooseContactCmd
        {
            get
            {
                if (cmdChooseContact == null)
                    cmdChooseContact = new RelayCommand(ChooseContact);

                return cmdChooseContact;
            }
        }

        /// <summary>
        /// Opens the contact picker with every address-book contact listed. Contacts already among
        /// the recipients (by Recipients.Contains) are marked as checked, and the picker gets this
        /// view model as its parent.
        /// </summary>
        private void ChooseContact()
        {
            SelectContactsViewModel selectContactsVM = new SelectContactsViewModel();
            selectContactsVM.Parent = this;

            foreach (Contact contact in UserData.AdressBook.Contacts)
            {
                if (EMail.Recipients.Contains(contact))
                {
                    selectContactsVM.ContactListItems.Add(new ContactListItem(contact, true));
                }
                else
                {
                    selectContactsVM.ContactListItems.Add(new ContactListItem(contact, false));
                }
            }

            if (selectContactsVM.ShowCmd != null)
                selectContactsVM.ShowCmd.Execute(null);
        }

        /// <summary>
        /// Built on first read; runs ChooseAttachment.
        /// </summary>
        public ICommand ChooseAttachmentCmd
        {
            get
            {
                if (cmdChooseAttachment == null)
                    cmdChooseAttachment = new RelayCommand(ChooseAttachment);

                return cmdChooseAttachment;
            }
        }

        /// <summary>
        /// Shows a multi-select file dialog that starts in the user's Personal (Documents) folder,
        /// with title and filter from the translations. Each chosen file is appended as a selected
        /// entry.
        /// </summary>
        private void ChooseAttachment()
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                String homeDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                dlg.InitialDirectory = homeDir;
                dlg.Multiselect = true;
                dlg.Title = this.Translations["PrivaTix.WriteEMailView.ChooseAttachment.Title"];
                dlg.Filter = this.Translations["PrivaTix.WriteEMailView.ChooseAttachment.Filter"];

                // ShowDialog returns a nullable bool, so cancel (false) and null both skip. Paths
                // already in the list are not filtered, so picking a file twice lists it twice.
                if (dlg.ShowDialog() == true && !string.IsNullOrEmpty(dlg.FileName))
                {
                    foreach (string attachment in dlg.FileNames.ToList())
                    {
                        BoolStringValue a = new BoolStringValue();
                        a.Value = true;
                        a.Text = attachment;
                        AttachmentList.Add(a);
                        this.RaisePropertyChanged("IsSelected");
                    }

                    this.RaisePropertyChanged("AttachmentList");
                }
            }
            catch (Exception ex)
            {
                // The error is logged, then rethrown to the command's caller.
                this.Logger.Error("[ChooseAttachment] " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Built on first read; runs SendEMail.
        /// </summary>
        public ICommand SendEMailCmd
        {
            get
            {
                if (cmdSendEMail == null)
                    cmdSendEMail = new RelayCommand(SendEMail);

                return cmdSendEMail;
            }
        }

        /// <summary>
        /// Copies the selected attachments into the mail, converts line breaks, validates, sends,
        /// and on success returns to the main menu with a fresh mail. Each known failure type gets
        /// its own message in the catch blocks below.
        /// </summary>
        private void SendEMail()
        {
            try
            {
                // Only entries whose Value is true are sent. With three entries of which one is
                // deselected, the mail gets two paths.
                IEnumerable<string> attachments = from a in mAttachments where a.Value select a.Text;
                EMail.Attachments = attachments.ToList<string>();

                if (EMail.Content != null)
                {
                    // Converts line feeds to HTML breaks in the mail itself, before validation:
                    // "a\r\nb" becomes "a\r<br>b". Null content becomes an empty string so later
                    // steps get a string.
                    EMail.Content = EMail.Content.Replace("\n", "<br>");
                }
                else
                {
                    EMail.Content = "";
                }

                if (EMail.Validate())
                {
                    MailHelper m = new MailHelper();

                    // A saved draft (MailHelper.SaveDraft marks it Draft) is removed from the draft
                    // folder once it has been sent, so it does not remain as a draft; if sending
                    // fails, it stays. Sending replaces the mail's data and state, so the draft is
                    // told apart, and its data kept, before.
                    bool isDraft = EMail.SourceListView == EMailListViewType.Draft && EMail.EMailState == EMailState.Draft;
                    EMail draft = new EMail { EMailData = EMail.EMailData };

                    m.SendEMail(EMail);

                    if (isDraft)
                    {
                        // The draft folder is keyed by account type and by incoming server, port
                        // and user name, for example "imap.example_143_user", as SaveDraft stores it.
                        string path = IOPath.Combine(IOPath.Combine(UserDataStorageHelper.GetDraftEMailPath(), EMail.EMailAccount.AccountType.ToString()), EMail.EMailAccount.ServerName + "_" + EMail.EMailAccount.Port + "_" + EMail.EMailAccount.UserName);
                        m.DeleteEmail(path, draft);
                    }

                    MessageBox.Show(Translations["PrivaTix.WriteEMailView.EMailSentDlg.Text"], Translations["PrivaTix.WriteEMailView.EMailSentDlg.Title"], MessageBoxButton.OK, MessageBoxImage.Information);

                    Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                    Messenger.Instance.Send("cmdSetHeaderMainMenu");
                    // Clearing the mail means the next read of EMail yields a new blank mail for
                    // the next compose.
                    EMail = null;
                }
            }
            catch (EMailAccountNotValidException)
            {
                this.Logger.Info("[SendEMail] EMailAccountNotValid");
                MessageBox.Show(this.Translations["PrivaTix.Exceptions.EMailAccountNotValidException.Text"], this.Translations["PrivaTix.Exceptions.EMailAccountNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (RecipientsNotValidException)
            {
                this.Logger.Info("[SendEMail] RecipientsNotValidException");
                MessageBox.Show(this.Translations["PrivaTix.Exceptions.RecipientsNotValidException.Text"], this.Translations["PrivaTix.Exceptions.RecipientsNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (SubjectNotValidException)
            {
                this.Logger.Info("[SendEMail] SubjectNotValid");
                // An invalid subject is the one validation failure the user may override. On Yes,
                // each recipient's address is checked and the mail is sent without running
                // Validate again.
                if (MessageBoxResult.Yes == MessageBox.Show(this.Translations["PrivaTix.Exceptions.SubjectNotValidException.Text"], this.Translations["PrivaTix.Exceptions.SubjectNotValidException.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    MailHelper m = new MailHelper();
                    try
                    {
                        foreach (Contact c in EMail.Recipients)
                        {
                            c.ValidateEMail();
                        }

                        m.SendEMail(EMail);
                        
                        EMail = null;
                        Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                    }
                    catch (EMailAddressNotValidException e)
                    {
                        // Shows the offending address from the exception message. The mail and
                        // this view are kept, so the user can correct the address.
                        MessageBox.Show(string.Format(this.Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Text"], e.Message), this.Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Information);
                        this.Logger.Warn("[SendEMail] Invalid E-Mail: " + e.Message);
                    }
                    catch (Exception ex)
                    {
                        this.Logger.Error("[SendEMail] " + ex.Message);
                        MessageBox.Show(this.Translations["PrivaTix.Exceptions.Exception.Text"], this.Translations["PrivaTix.Exceptions.Exception.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (EMailAddressNotValidException e)
            {
                MessageBox.Show(string.Format(this.Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Text"], e.Message), this.Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Information);
                this.Logger.Warn("[SendEMail] Invalid E-Mail: " + e.Message);
            }
            catch (ServerException e)
            {
                this.Logger.Error("[SendEMail] " + e.Message);
                // The server message is compared upper-cased, so any letter case of
                // "Authentication failed" gets the authentication message. A socket error as inner
                // exception is shown as a connection problem; anything else gets the generic
                // error.
                if (e.Message != null && e.Message.ToUpper() == "AUTHENTICATION FAILED")
                {
                    MessageBox.Show(this.Translations["PrivaTix.Exceptions.AuthentificationFailed.Text"], this.Translations["PrivaTix.Exceptions.AuthentificationFailed.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (e.InnerException is SocketException)
                {
                    MessageBox.Show(this.Translations["PrivaTix.Exceptions.SocketException.Text"], this.Translations["PrivaTix.Exceptions.SocketException.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(this.Translations["PrivaTix.Exceptions.Exception.Text"], this.Translations["PrivaTix.Exceptions.Exception.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (FileNotFoundException ex)
            {
                this.Logger.Error("[SendEMail] " + ex.Message);
                MessageBox.Show(this.Translations["PrivaTix.Exceptions.FileNotFoundException.Text"], this.Translations["PrivaTix.Exceptions.FileNotFoundException.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                this.Logger.Error("[SendEMail] " + ex.Message);
                MessageBox.Show(this.Translations["PrivaTix.Exceptions.Exception.Text"], this.Translations["PrivaTix.Exceptions.Exception.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Built on first read; runs SaveDraft.
        /// </summary>
        public ICommand SaveDraftCmd
        {
            get
            {
                if (cmdSaveDraft == null)
                    cmdSaveDraft = new RelayCommand(SaveDraft);

                return cmdSaveDraft;
            }
        }

        /// <summary>
        /// Saves the mail as a draft only when it has changes. It stores EMail.Attachments as they
        /// stand; CloseEMail copies the selected list entries into the mail before calling this.
        /// Errors are logged and shown, not rethrown.
        /// </summary>
        private void SaveDraft()
        {
            try
            {
               
                if (EMail.HasChanges)
                {
                    MailHelper m = new MailHelper();
                    m.SaveDraft(EMail);
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error("[SaveDraft] " + ex.Message);
                System.Windows.MessageBox.Show(this.Translations["PrivaTix.Exceptions.Exception.Text"], this.Translations["PrivaTix.Exceptions.Exception.Title"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Built on first read; runs CloseEMail.
        /// </summary>
        public ICommand CloseEMailCmd
        {
            get
            {
                if (cmdCloseEMail == null)
                    cmdCloseEMail = new RelayCommand(CloseEMail);

                return cmdCloseEMail;
            }
        }

        /// <summary>
        /// Leaves the compose screen. If the mail has changes and the user agrees, it saves it as a
        /// draft first, then clears the mail and navigates back to the opener.
        /// </summary>
        private void CloseEMail()
        {
            if (EMail.HasChanges)
            {
                if (MessageBoxResult.Yes == MessageBox.Show(Translations["PrivaTix.WriteEMailView.SaveAsDraftMessageBox.Text"], Translations["PrivaTix.WriteEMailView.SaveAsDraftMessageBox.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    IEnumerable<string> attachments = from a in mAttachments where a.Value select a.Text;
                    EMail.Attachments = attachments.ToList<string>();

                    try
                    {
                        // Recipient addresses are checked before saving. An invalid one shows a
                        // message and returns, so the view stays open with the mail intact. Any
                        // other error is only logged, and saving goes on.
                        foreach (Contact c in EMail.Recipients)
                        {
                            c.ValidateEMail();
                        }
                    }
                    catch (EMailAddressNotValidException e)
                    {
                        MessageBox.Show(string.Format(this.Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Text"], e.Message), this.Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    catch (Exception ex)
                    {
                        this.Logger.Error("[CloseEMail] " + ex.Message);
                    }

                    SaveDraft();
                }
            }

            // Reached after Yes, after No, and when there were no changes. Declining the save
            // drops the edits.
            EMail = null;

            // Same navigation choice as Show uses when no account exists: back to a list or
            // reading view with its header, else to the main menu.
            if (this.mParent is EMailListViewModel)
            {
                Messenger.Instance.Send<ViewModelBase>(this.mParent, "cmdSetCurrentContent");
                Messenger.Instance.Send("cmdSetHeaderDraftEMails");
            }
            else if (this.mParent is ReadEMailViewModel)
            {
                Messenger.Instance.Send<ViewModelBase>(this.mParent, "cmdSetCurrentContent");
                Messenger.Instance.Send("cmdSetHeaderReadEMail");
            }
            else
            {
                Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                Messenger.Instance.Send("cmdSetHeaderMainMenu");
            }
        }
        #endregion

        #region Dll
        /// <summary>
        /// Sends a command string to the Windows multimedia control interface and returns 0 on
        /// success. No reply text is needed, so the return buffer is null with length 0.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = false)]
        private static extern int mciSendString(string lpstrCommand, string lpstrReturnString, int uReturnLength, int hwndCallback);

        /// <summary>
        /// Writes the short form of path into shortPath, up to shortPathLength characters, and
        /// returns the length of the result.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
           [MarshalAs(UnmanagedType.LPTStr)]
           string path,
           [MarshalAs(UnmanagedType.LPTStr)]
           StringBuilder shortPath,
           int shortPathLength
           );
        #endregion
    }
}
