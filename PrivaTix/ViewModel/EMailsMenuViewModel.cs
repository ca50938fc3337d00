/*
 * Menu for the mail folders. Each command, or the matching messenger message, opens a mail list of
 * one type (received, draft, sent or deleted), or goes back to the main menu. Opening a folder
 * builds a new EMailListViewModel, sets its list type and runs its ShowCommand, which then handles
 * the content switch.
 */
using System.Windows.Input;

using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.ViewModel
{
    [Locator("EMailsMenuView")]
    public class EMailsMenuViewModel : ViewModelBase
    { 
        #region Standard ICommands (Click und Return)

        /// <summary>
        /// Command instances are created lazily by the properties below and then reused for every
        /// binding.
        /// </summary>
        private RelayCommand cmdShowMainMenu;
        private RelayCommand cmdShowReceivedMails;
        private RelayCommand cmdShowDraftMails;
        private RelayCommand cmdShowSentMails;
        private RelayCommand cmdShowDeletedMails;

        public ICommand ShowMainMenuCommand
        {
            get
            {
                if (this.cmdShowMainMenu == null)
                    this.cmdShowMainMenu = new RelayCommand(ShowMainMenu);
                return this.cmdShowMainMenu;
            }
        }

        public ICommand ShowReceivedMailsCommand
        {
            get
            {
                if (this.cmdShowReceivedMails == null)
                    this.cmdShowReceivedMails = new RelayCommand(ShowReceivedMails);
                return this.cmdShowReceivedMails;
            }
        }

        public ICommand ShowDraftMailsCommand
        {
            get
            {
                if (this.cmdShowDraftMails == null)
                    this.cmdShowDraftMails = new RelayCommand(ShowDraftMails);
                return this.cmdShowDraftMails;
            }
        }

        public ICommand ShowSentMailsCommand
        {
            get
            {
                if (this.cmdShowSentMails == null)
                    this.cmdShowSentMails = new RelayCommand(ShowSentMails);
                return this.cmdShowSentMails;
            }
        }

        public ICommand ShowDeletedMailsCommand
        {
            get
            {
                if (this.cmdShowDeletedMails == null)
                    this.cmdShowDeletedMails = new RelayCommand(ShowDeletedMails);
                return this.cmdShowDeletedMails;
            }
        }

        #endregion

        #region Konstruktoren & Destruktoren & Initialisierung
        
        public EMailsMenuViewModel()
        {

            // These registrations let other view models open a mail folder by sending the message
            // name, without a reference to this menu. They call the same methods as the button
            // commands.
            Messenger.Instance.Register(this, "cmdShowReceivedMails", ShowReceivedMails);
            Messenger.Instance.Register(this, "cmdShowDraftMails", ShowDraftMails);
            Messenger.Instance.Register(this, "cmdShowDeletedMails", ShowDeletedMails);
            Messenger.Instance.Register(this, "cmdShowSentMails", ShowSentMails);

        }

        #endregion

        #region Private Methoden

        private void ShowMainMenu()
        {
            // Switches by view name, then sets the header, in the same order as
            // ContactsListViewModel's return to the main menu.
            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderMainMenu");
        }

        private void ShowReceivedMails()
        {
            // A new list view model is created on every call, so this method reuses no list state
            // from an earlier call.
            EMailListViewModel emvm = new EMailListViewModel();
            // The type must be set before ShowCommand runs, since the command runs with whatever
            // type is set at that moment.
            emvm.EMailListViewType = Common.Helper.EMailListViewType.Received;
            if (emvm.ShowCommand != null)
            {
                emvm.ShowCommand.Execute(null);
            }
        }

        private void ShowDraftMails()
        {
            EMailListViewModel emvm = new EMailListViewModel();
            // Same steps as ShowReceivedMails, with the Draft type.
            emvm.EMailListViewType = Common.Helper.EMailListViewType.Draft;
            if (emvm.ShowCommand != null)
            {
                emvm.ShowCommand.Execute(null);
            }
        }

        private void ShowDeletedMails()
        {
            EMailListViewModel emvm = new EMailListViewModel();
            // Same steps as ShowReceivedMails, with the Deleted type.
            emvm.EMailListViewType = Common.Helper.EMailListViewType.Deleted;
            if (emvm.ShowCommand != null)
            {
                emvm.ShowCommand.Execute(null);
            }
        }

        private void ShowSentMails()
        {
            EMailListViewModel emvm = new EMailListViewModel();
            // Same steps as ShowReceivedMails, with the Sent type.
            emvm.EMailListViewType = Common.Helper.EMailListViewType.Sent;
            if (emvm.ShowCommand != null)
            {
                emvm.ShowCommand.Execute(null);
            }
        }

        #endregion
    }
}
