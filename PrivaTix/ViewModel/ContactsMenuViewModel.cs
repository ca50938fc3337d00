/*
 * This is the view model the locator gives for "ContactsMenuView", which MainWindowModel shows in
 * its content area. Its commands either create and start another view model, or send Messenger
 * messages that MainWindowModel handles to change the shown content and header. It reaches other
 * view models only through these tokens, and Messenger delivers a token nobody registered to no
 * one, so a misspelt token has no effect.
 */
using System.Windows.Input;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.ViewModel
{
    /// <summary>
    /// The address book menu: add, edit or delete contacts.
    /// </summary>
    [Locator("ContactsMenuView")]
    public class ContactsMenuViewModel : ViewModelBase
    {
        #region Standard ICommands (Click und Return)

        /// <summary>
        /// Each command is created on the first read of its property and reused afterwards.
        /// </summary>
        private RelayCommand cmdAddContact;
        private RelayCommand cmdEditContacts;
        private RelayCommand cmdDeleteContacts;
        private RelayCommand cmdShowMainMenu;

        public ICommand AddContactCommand
        {
            get
            {
                if (cmdAddContact == null)
                    cmdAddContact = new RelayCommand(AddContact);

                return cmdAddContact;
            }
        }

        public ICommand EditContactsCommand
        {
            get
            {
                if (cmdEditContacts == null)
                    cmdEditContacts = new RelayCommand(() => ShowContactsList(ActionMode.Edit));

                return cmdEditContacts;
            }
        }

        public ICommand DeleteContactsCommand
        {
            get
            {
                if (cmdDeleteContacts == null)
                    cmdDeleteContacts = new RelayCommand(() => ShowContactsList(ActionMode.Delete));

                return cmdDeleteContacts;
            }
        }

        public ICommand ShowMainMenuCommand
        {
            get
            {
                if (cmdShowMainMenu == null)
                    cmdShowMainMenu = new RelayCommand(ShowMainMenu);

                return cmdShowMainMenu;
            }
        }

        #endregion

        #region Private Methoden

        /// <summary>
        /// The editor gets a new contact and returns to this menu.
        /// </summary>
        private void AddContact()
        {
            EditContactViewModel editContactViewModel = new EditContactViewModel();
            editContactViewModel.Contact = new Contact();
            editContactViewModel.Parent = this;
            // The editor's command is checked first. If it cannot run, no editor opens, but the
            // header message below is still sent.
            if (editContactViewModel.EditContactCmd.CanExecute(null))
                editContactViewModel.EditContactCmd.Execute(null);

            // MainWindowModel registered this token and sets its header to the text of
            // "PrivaTix.MainWindow.Header.AddContact".
            Messenger.Instance.Send("cmdSetHeaderAddContact");
        }

        /// <summary>
        /// A new list on every call, like the mail lists of the e-mails menu.
        /// </summary>
        private void ShowContactsList(ActionMode mode)
        {
            // Unlike AddContact, no header message is sent here.
            ContactsListViewModel contactsList = new ContactsListViewModel();
            contactsList.ActionModus = mode;
            if (contactsList.ShowCommand.CanExecute(null))
                contactsList.ShowCommand.Execute(null);
        }

        private void ShowMainMenu()
        {
            // Only the generic Send reaches SetCurrentContentByName, because Messenger matches on
            // the payload type as well as the token. MainWindowModel then shows the locator's
            // single "MainMenuView" instance, not a new one.
            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderMainMenu");
        }

        #endregion
    }
}
