/*
 * Backs one mail-folder screen (received, draft, sent or deleted, as set by EMailListViewType). It
 * keeps a list of mail descriptors loaded from local storage through MailHelper, a sorted view of
 * that list for binding, and commands that open, move to deleted, recover or erase the selected
 * mail. A move between folders is a delete followed by a save under paths built from the account's
 * server, port and user name, and then the whole list is reloaded. For the received view, OnLoad
 * polls every configured account at once and then on a DispatcherTimer, appending new descriptors
 * and playing a sound. Navigation and header changes go out as Messenger messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.ViewModel
{
    [Locator("EMailListView")]
    public class EMailListViewModel : ViewModelBase
    {

        /// <summary>
        /// Picks the folder the list shows and the actions the command properties bind to. Set it
        /// before the first read of EMailListDescriptorList, Action1Command or Action2Command,
        /// because those keep what they build on that first read.
        /// </summary>
        private EMailListViewType mEMailListViewType;
        private ObservableCollection<EMailListDescriptor> mEMailListDescriptorList = null;
        private EMailListDescriptor mCurrentSelectedEMail;
        private RelayCommand mOnLoadCommand;
        private RelayCommand _operationCommand;
        private RelayCommand _operationCommand2;
        /// <summary>
        /// Stays null until the first OnLoad of a received list.
        /// </summary>
        private DispatcherTimer timer;

        public ICommand OperationCommand
        {
            // A new command is built on every read, so the delete action always follows the
            // current EMailListViewType. Received, draft and sent lists move the mail to the
            // deleted folder; any other type removes it permanently.
            get
            {
                if (EMailListViewType == EMailListViewType.Received || EMailListViewType == EMailListViewType.Draft || EMailListViewType == EMailListViewType.Sent)
                {
                    _operationCommand = new RelayCommand(DeleteEMail);
                }
                else
                {
                    _operationCommand = new RelayCommand(DeleteEMailPermanently);
                }

                return _operationCommand;
            }
        }


        public ICommand OperationCommand2
        {
            get
            {
                // Unlike OperationCommand, this is built once and always opens the selected mail,
                // whatever the view type.
                if (_operationCommand2 == null)
                {
                    _operationCommand2 = new RelayCommand(ReadEMail);
                }

                return _operationCommand2;
            }
        }

        public ICommand OnLoadCmd
        {
            get
            {
                if (mOnLoadCommand == null)
                {
                    mOnLoadCommand = new RelayCommand(OnLoad);
                }

                return mOnLoadCommand;
            }
        }

        private void EnterPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
           if (e.Key == System.Windows.Input.Key.Return)
            {
                MessageBox.Show("Hallo");
            }
        }

        public void OnLoad()
        {
            // Only the received view polls. It checks all accounts right away and then leaves
            // further checks to the timer; other view types do nothing here.
            if (EMailListViewType == EMailListViewType.Received)
            {
                CheckForNewEMails();
                StartTimer();
            }
        }

        private void StartTimer()
        {
            // Each call makes a new timer; the one of an earlier load is stopped first, so loading
            // the screen twice leaves one timer polling.
            if (timer != null)
                timer.Stop();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(15*60*1000); // Update every fifteen minutes.
            timer.Tick += timer_Tick;
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // DispatcherTimer ticks on the dispatcher's thread, so CheckForNewEMails can add to
            // the bound collection directly.
            CheckForNewEMails();
        }

        public EMailListViewType EMailListViewType
        {
            get { return mEMailListViewType; }
            set
            {
                if (value != mEMailListViewType)
                {
                    mEMailListViewType = value;
                    RaisePropertyChanged("EMailListViewType");
                }
            }
        }

        public EMailListDescriptor CurrentSelectedEMail
        {
            get
            {
                // When nothing has been chosen yet, the first item of the underlying collection
                // becomes the selection, so commands act on it without a click. That item is first
                // in load order, not in the date-sorted view, and it is stored without a change
                // notification.
                if (mEMailListDescriptorList.Count > 0 && mCurrentSelectedEMail == null)
                {
                    mCurrentSelectedEMail = mEMailListDescriptorList[0];
                }
                return mCurrentSelectedEMail;
            }
            set
            {
                if (mCurrentSelectedEMail != value)
                {
                    mCurrentSelectedEMail = value;
                    RaisePropertyChanged("CurrentSelectedEMail");
                }
            }
        }
         
        public CollectionViewSource EMailListDescriptors
        {
            get
            {
                // The source is rebound and the sort descriptions cleared on every read, so
                // repeated reads don't stack duplicate sorts. Entries sort newest first, and
                // EMailState only orders entries whose Date is equal.
                mEMailDescriptors.Source = EMailListDescriptorList;
                mEMailDescriptors.SortDescriptions.Clear();
                mEMailDescriptors.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Descending));
                mEMailDescriptors.SortDescriptions.Add(new SortDescription("EMailState", ListSortDirection.Ascending));
                                                  
                return mEMailDescriptors;
            }
        }

        public ObservableCollection<EMailListDescriptor> EMailListDescriptorList
        {
            get
            {
                // The field is assigned before LoadEMailListDescriptors runs, so that method's
                // reads of this property get the new collection instead of entering this branch
                // again.
                if (mEMailListDescriptorList == null)
                {
                    mEMailListDescriptorList = new ObservableCollection<EMailListDescriptor>();
                    LoadEMailListDescriptors();
                }
                return mEMailListDescriptorList;
            }
            // Replaces the collection without reloading it; the sorted view binds to the new one
            // on its next read of EMailListDescriptors.
            set
            {
                if (mEMailListDescriptorList != value)
                {
                    mEMailListDescriptorList = value;
                }
            }
        }

        CollectionViewSource mEMails = new CollectionViewSource();
        /// <summary>
        /// One view instance, created with the object and reconfigured by every read of
        /// EMailListDescriptors.
        /// </summary>
        CollectionViewSource mEMailDescriptors = new CollectionViewSource();

        public EMailListViewModel() : base()
        {
        }

        /////////////////////////////////////////////////
        //                 Button Commands
        //////////////////////////////////////////////////

        RelayCommand<EMailListDescriptor> cmdEMailSelected;
       
        // ICommand to set the currently selected email
        //-----------------------------------
        public ICommand EMailSelectedCommand
        {
            get
            {
                // Built once. The lambda stores the command parameter through the property setter,
                // so the change is announced. A null parameter clears the choice, and the next
                // read then falls back to the first entry.
                if (cmdEMailSelected == null)
                    cmdEMailSelected = new RelayCommand<EMailListDescriptor>((parameter) =>
                    {
                        CurrentSelectedEMail = parameter;
                    }
                    );

                return cmdEMailSelected;
            }
        }

        RelayCommand cmdShowMainMenu;

        public ICommand ShowMainMenuCommand
        {
            get
            {
                if (cmdShowMainMenu == null)
                    cmdShowMainMenu = new RelayCommand(ShowMainMenu);

                return cmdShowMainMenu;
            }
        }

        private void ShowMainMenu()
        {
            // Sends the view name under the content token, then the header token with no payload.
            Messenger.Instance.Send("MainMenuView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderMainMenu");
        }

        #region ShowEMailMenuCommand
        RelayCommand cmdShowEMailMenu;

        public ICommand ShowEMailMenuCommand
        {
            get
            {
                if (cmdShowEMailMenu == null)
                    cmdShowEMailMenu = new RelayCommand(ShowEMailMenu);

                return cmdShowEMailMenu;
            }
        }

        private void ShowEMailMenu()
        {
            // Same pair of messages as ShowMainMenu, naming the mails menu instead.
            Messenger.Instance.Send("EMailsMenuView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderEMailsMenu");
        }
        #endregion // ShowEMailMenuCommand

        #region ShowCommand

        RelayCommand cmdShow;

        public ICommand ShowCommand
        {
            get
            {
                if (cmdShow == null)
                    cmdShow = new RelayCommand(Show);

                return cmdShow;
            }
        }

        private void Show()
        {
            // This instance itself becomes the shown content. Then exactly one header message is
            // sent, chosen by the view type; a type outside the four sends no header.
            Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");

            if(EMailListViewType == EMailListViewType.Deleted)
                                Messenger.Instance.Send("cmdSetHeaderDeletedEMails");
            if (EMailListViewType == EMailListViewType.Draft)
                                Messenger.Instance.Send("cmdSetHeaderDraftEMails");
            if (EMailListViewType == EMailListViewType.Received)
                                Messenger.Instance.Send("cmdSetHeaderReceivedEMails");
            if (EMailListViewType == EMailListViewType.Sent)
                                Messenger.Instance.Send("cmdSetHeaderSentEMails");
        }
        #endregion // ShowCommand

        #region Action1Command

        RelayCommand cmdActionButton1;

        public ICommand Action1Command
        {
            get
            {
                // The action is chosen on the first read and kept, so it reflects the view type at
                // that moment: open for received, draft and sent lists, recover for the deleted
                // list.
                if (cmdActionButton1 == null)
                {
                    if(EMailListViewType == EMailListViewType.Received || EMailListViewType == EMailListViewType.Draft || EMailListViewType == EMailListViewType.Sent)
                    {
                        cmdActionButton1 = new RelayCommand(ReadEMail);
                    }
                    else
                    {
                        cmdActionButton1 = new RelayCommand(RecoverEMail);
                    }
                    
                }

                return cmdActionButton1;
            }
        }
        #endregion // Action1Command

        private void ReadEMail()
        {
            if (CurrentSelectedEMail != null)
            {
                MailHelper oMailHelper = new MailHelper();
                // CurrentSelectedEMail.EMLPath is evaluated first and runs the getter, which
                // stores the default entry in mCurrentSelectedEMail. That is why the field read in
                // the same call is not null.
                EMail eMailToRead = oMailHelper.LoadEmailFromDevice(CurrentSelectedEMail.EMLPath, mCurrentSelectedEMail.EMailAccount);

                ReadEMailViewModel oViewModel;
                oViewModel = new ReadEMailViewModel(eMailToRead);
               
                // Drafts open in the writer instead of the reader. The mail loaded through the
                // read view model is handed over with HasChanges cleared, so the writer starts
                // from the stored draft marked as unchanged.
                if (EMailListViewType == EMailListViewType.Draft)
                {
                    // Show the email for writing
                    WriteEMailViewModel oWriteViewModel = new WriteEMailViewModel();
                    oViewModel.EMail.HasChanges = false;
                    oWriteViewModel.EMail = oViewModel.EMail;
                    oWriteViewModel.Parent = this;
                    // CanExecute is checked first, so a command that refuses leaves the current
                    // view as it is.
                    if (oWriteViewModel.ShowCmd.CanExecute(null))
                        oWriteViewModel.ShowCmd.Execute(null);
                }
                else
                {
                    if (oViewModel.ShowCmd.CanExecute(null))
                        oViewModel.ShowCmd.Execute(null);
                }
            }
        }

        private void RecoverEMail()
        {
            if (CurrentSelectedEMail != null)
            {
                // Move the email to the folder based on its source list view and set the list view and mail state of the email to recover.
                MailHelper oMailHelper = new MailHelper();
                EMail oEMail = oMailHelper.LoadEmailFromDevice(CurrentSelectedEMail.EMLPath, mCurrentSelectedEMail.EMailAccount);
                ReadEMailViewModel oViewModel = new ReadEMailViewModel(oEMail);
                // Only mail whose stored CurrentListView is Deleted is moved; otherwise nothing
                // happens.
                if (oViewModel.EMail.CurrentListView == EMailListViewType.Deleted)
                {
                    string strFromPath = string.Empty;
                    // If SourceListView is none of the three types below, the base path stays
                    // empty and the state stays Deleted.
                    EMailState oNewEmailState = EMailState.Deleted;
                    if (oViewModel.EMail.SourceListView == EMailListViewType.Draft)
                    {
                        strFromPath = UserDataStorageHelper.GetDraftEMailPath();
                        oNewEmailState = EMailState.Draft;
                    }
                    else if (oViewModel.EMail.SourceListView == EMailListViewType.Received)
                    {
                        strFromPath = UserDataStorageHelper.GetReceivedEMailPath();
                        // Recovered received mail comes back marked Read, not Unread.
                        oNewEmailState = EMailState.Read;
                    }
                    else if(oViewModel.EMail.SourceListView == EMailListViewType.Sent)
                    {
                        strFromPath = UserDataStorageHelper.GetSentEMailPath();
                        oNewEmailState = EMailState.Sent;
                    }

                    // Layout of the deleted folder: the deleted path, then the account type, then
                    // ServerName_Port_UserName. For example, an IMAP account with server srv, port
                    // 993 and user u gives <deleted>/IMAP/srv_993_u. DeleteEMail saves to this
                    // same layout, so the two must match.
                    string fromFile = Path.Combine((Path.Combine(UserDataStorageHelper.GetDeletedEMailPath(), oViewModel.EMail.EMailAccount.AccountType.ToString())), oViewModel.EMail.EMailAccount.ServerName + "_" +  oViewModel.EMail.EMailAccount.Port + "_" + oViewModel.EMail.EMailAccount.UserName);

                    string strToPath;
                    // Sent mail uses the outgoing server and port and has no account-type folder,
                    // as MailHelper.SendEMail stores it.
                    if (oViewModel.EMail.SourceListView == EMailListViewType.Sent)
                    {
                      strToPath  = Path.Combine(strFromPath, oViewModel.EMail.EMailAccount.OutServerName + "_" + oViewModel.EMail.EMailAccount.OutPort + "_" + oViewModel.EMail.EMailAccount.UserName);
                    }
                    else
                    {
                        strToPath = Path.Combine((Path.Combine(strFromPath, oViewModel.EMail.EMailAccount.AccountType.ToString())), oViewModel.EMail.EMailAccount.ServerName + "_" + oViewModel.EMail.EMailAccount.Port + "_" + oViewModel.EMail.EMailAccount.UserName);
                    }
                    

                    // The old copy is removed first. The mail's list and state are then rewritten
                    // before saving, so the saved copy carries its new folder. The reload
                    // afterwards rebuilds the list from storage instead of editing it in place.
                    oMailHelper.DeleteEmail(fromFile, oViewModel.EMail);
                    oViewModel.EMail.CurrentListView = oViewModel.EMail.SourceListView;
                    oViewModel.EMail.EMailState = oNewEmailState;
                    oMailHelper.SaveEMail(strToPath, oViewModel.EMail);
                    LoadEMailListDescriptors();
                }
            }
        }

        #region Action2Command

        RelayCommand cmdActionButton2;

        public ICommand Action2Command
        {
            get
            {
                if (cmdActionButton2 == null)
                {
                    if(EMailListViewType == EMailListViewType.Received || EMailListViewType == EMailListViewType.Draft || EMailListViewType == EMailListViewType.Sent)
                    {
                        cmdActionButton2 = new RelayCommand(DeleteEMail);
                    }
                    else
                    {
                        cmdActionButton2 = new RelayCommand(DeleteEMailPermanently);
                    }
                }

                return cmdActionButton2;
            }
        }

        #endregion // Action2Command

        private void DeleteEMail()
        {
            if (CurrentSelectedEMail != null)
            {
                MailHelper oMailHelper = new MailHelper();
                EMail oEMail = oMailHelper.LoadEmailFromDevice(CurrentSelectedEMail.EMLPath, mCurrentSelectedEMail.EMailAccount);
                ReadEMailViewModel oViewModel = new ReadEMailViewModel(oEMail);
                // Nothing is moved unless the user confirms; the texts come from Translations
                // under these keys.
                MessageBoxResult ret = MessageBox.Show(Translations["PrivaTix.EMailListView.DeleteMessageBox.Text"], Translations["PrivaTix.EMailListView.DeleteMessageBox.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (MessageBoxResult.Yes == ret)
                {
                    string fromPath = string.Empty;
                    // The base folder follows where the mail is stored now; for any other list,
                    // fromPath stays empty.
                    if (oViewModel.EMail.CurrentListView == EMailListViewType.Received)
                    {
                        fromPath = UserDataStorageHelper.GetReceivedEMailPath();
                    }
                    else if (oViewModel.EMail.CurrentListView == EMailListViewType.Draft)
                    {
                        fromPath = UserDataStorageHelper.GetDraftEMailPath();
                    }
                    else if (oViewModel.EMail.CurrentListView == EMailListViewType.Sent)
                    {
                        fromPath = UserDataStorageHelper.GetSentEMailPath();
                    }

                    string fromFile;
                    // The folder is chosen from the selected entry's state, not its list: only
                    // sent mail has an outgoing server and port folder with no account-type level.
                    if(CurrentSelectedEMail.EMailState == PrivaTix.Common.Helper.EMailState.Sent)
                    {
                        fromFile = Path.Combine(fromPath,  oViewModel.EMail.EMailAccount.OutServerName + "_" + oViewModel.EMail.EMailAccount.OutPort + "_" + oViewModel.EMail.EMailAccount.UserName);
                    }
                    else
                    {
                        fromFile = Path.Combine((Path.Combine(fromPath, oViewModel.EMail.EMailAccount.AccountType.ToString())), oViewModel.EMail.EMailAccount.ServerName + "_" + oViewModel.EMail.EMailAccount.Port + "_" + oViewModel.EMail.EMailAccount.UserName);
                    }

                    // The deleted folder always uses the account type and the incoming server and
                    // port, even for sent mail. This is the layout RecoverEMail and
                    // DeleteEMailPermanently read from.
                    string toPath = Path.Combine((Path.Combine(UserDataStorageHelper.GetDeletedEMailPath(), oViewModel.EMail.EMailAccount.AccountType.ToString())), oViewModel.EMail.EMailAccount.ServerName + "_" + oViewModel.EMail.EMailAccount.Port + "_" + oViewModel.EMail.EMailAccount.UserName);

                    // The order is delete, relabel as Deleted, save, reload. Saving before
                    // relabelling would store the mail with its old list and state.
                    oMailHelper.DeleteEmail(fromFile, oViewModel.EMail);
                    oViewModel.EMail.CurrentListView = EMailListViewType.Deleted;
                    oViewModel.EMail.EMailState = PrivaTix.Common.Helper.EMailState.Deleted;
                    oMailHelper.SaveEMail(toPath, oViewModel.EMail);
                    LoadEMailListDescriptors();
                }
            }
        }

        private void DeleteEMailPermanently()
        {
            if (CurrentSelectedEMail != null)
            {
                MailHelper oMailHelper = new MailHelper();
                EMail oEMail = oMailHelper.LoadEmailFromDevice(CurrentSelectedEMail.EMLPath, mCurrentSelectedEMail.EMailAccount);
                ReadEMailViewModel oViewModel = new ReadEMailViewModel(oEMail);
                MessageBoxResult ret = MessageBox.Show(Translations["PrivaTix.EMailListView.DeletePermanentlyMessageBox.Text"], Translations["PrivaTix.EMailListView.DeletePermanentlyMessageBox.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question);
                // After confirmation the mail is removed from the deleted folder only. No copy is
                // saved anywhere, and the list is then reloaded from storage.
                if (MessageBoxResult.Yes == ret)
                {
                    string fromFile = Path.Combine((Path.Combine(UserDataStorageHelper.GetDeletedEMailPath(), oViewModel.EMail.EMailAccount.AccountType.ToString())), oViewModel.EMail.EMailAccount.ServerName + "_" + oViewModel.EMail.EMailAccount.Port + "_" + oViewModel.EMail.EMailAccount.UserName);
                    oMailHelper.DeleteEmail(fromFile, oViewModel.EMail);
                    LoadEMailListDescriptors();
                }
            }
        }

        #region CheckForNewEMailsCommand

        RelayCommand cmdCheckForNewEMails;

        public ICommand CheckForNewEMailsCommand
        {
            get
            {
                if (cmdCheckForNewEMails == null)
                    cmdCheckForNewEMails = new RelayCommand(CheckForNewEMails);

                return cmdCheckForNewEMails;
            }
        }
        #endregion

        private void CheckForNewEMails()
        {
            MailHelper oMailHelper = new MailHelper();
            int numberOfMails = 0;

            // Every configured account is asked, whatever this list's view type. IMAP accounts
            // give only unseen mail, POP3 accounts give what GetEMailsFromPOP3 returns, and other
            // account types add nothing because unreadMails starts empty.
            foreach (EMailAccount oAccount in UserData.EMailAccountConfig.EMailAccounts)
            {
                List<EMailListDescriptor> unreadMails = new List<EMailListDescriptor>();

                if (oAccount.AccountType == EMailAccountType.IMAP)
                {
                    unreadMails = oMailHelper.GetUnseenEMailsFromIMAP(oAccount);
                }
                else if(oAccount.AccountType == EMailAccountType.Pop3)
                {
                    unreadMails = oMailHelper.GetEMailsFromPOP3(oAccount);
                }
                foreach (EMailListDescriptor oMail in unreadMails)
                {
                   // Descriptors are appended to the bound collection without a reload, so the
                   // sorted view shows them at once; numberOfMails counts them across all
                   // accounts.
                   mEMailListDescriptorList.Add(oMail);
                   numberOfMails++;
                }
            }

            // The sound plays only when at least one mail arrived. The file is Symbols\emailp.wav
            // under the application base directory, and SoundPlayer.Play returns without waiting
            // for playback to finish.
            if (numberOfMails != 0)
            {
                System.Media.SoundPlayer player = new System.Media.SoundPlayer();
                player.SoundLocation = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.IO.Path.Combine(@"Symbols", "emailp.wav"));
                player.Play();
            }

            RaisePropertyChanged("EMailList");
            RaisePropertyChanged("EMails");
        }

        public void LoadEMailListDescriptors()
        {
            // Rebuilds the list from local storage. The collection is emptied, accounts are
            // gathered POP3 first and then IMAP, and the descriptors stored for this view type are
            // added one at a time. The ObservableCollection announces each addition to the bound
            // view.
            List<EMailAccount> eMailAccounts = new List<EMailAccount>();
            MailHelper oMailHelper = new MailHelper();
            List<EMailListDescriptor> loadedEmails = new List<EMailListDescriptor>();

            // Load the emails from storage to the model.
            EMailListDescriptorList.Clear();
            eMailAccounts.Clear();
            // A view type outside the four loads nothing, which leaves the list empty.
            if (EMailListViewType == EMailListViewType.Received)
            {
                // Every list loads the mail of both POP3 and IMAP accounts.
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.Pop3));
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.IMAP));
                loadedEmails = oMailHelper.LoadEMailDescriptorsFromDevice(eMailAccounts,EMailListViewType.Received);
            }
            else if (EMailListViewType == EMailListViewType.Draft)
            {
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.Pop3));
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.IMAP));
                loadedEmails = oMailHelper.LoadEMailDescriptorsFromDevice(eMailAccounts, EMailListViewType.Draft);
            }
            else if (EMailListViewType == EMailListViewType.Sent)
            {
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.Pop3));
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.IMAP));
                loadedEmails = oMailHelper.LoadEMailDescriptorsFromDevice(eMailAccounts, EMailListViewType.Sent);
            }
            else if (EMailListViewType == EMailListViewType.Deleted)
            {
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.Pop3));
                eMailAccounts.AddRange(UserData.EMailAccountConfig.GetEMailAccountsOfType(EMailAccountType.IMAP));
                loadedEmails = oMailHelper.LoadEMailDescriptorsFromDevice(eMailAccounts, EMailListViewType.Deleted);
            }
            foreach (EMailListDescriptor oEMailListDescriptor in loadedEmails)
            {
                EMailListDescriptorList.Add(oEMailListDescriptor);
            }
           
            
            RaisePropertyChanged("EMails");
            RaisePropertyChanged("EMailList");
        }
    }
}
