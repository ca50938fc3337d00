/*
 * Backs the contact picker of the e-mail editor. ContactListItems wraps contacts with an
 * IsSelected flag, which the user toggles through the select commands. BackToEMail then writes
 * that selection into the parent editor's EMail.Recipients and sends messages to show the editor
 * again. Parent has to be set before BackToEMail runs, because it is read without a null check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Collections.ObjectModel;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using System.Windows.Input;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.ViewModel
{
    [Locator("SelectContactsView")]
    public class SelectContactsViewModel : ViewModelBase
    {
        private ObservableCollection<ContactListItem> m_ContactListItems = new ObservableCollection<ContactListItem>();
        private CollectionViewSource m_contactList = new CollectionViewSource();

        /// <summary>
        /// Builds a new list on every read from the items whose IsSelected is true, so changing the
        /// returned list does not affect the items.
        /// </summary>
        private List<Contact> SelectedContacts
        {
            get
            {
                IEnumerable<Contact> list = m_ContactListItems
                   .Where(c => c.IsSelected).Select(c => c.Contact);
                if (list != null)
                    return list.ToList();
                else
                    return new List<Contact>();
            }
        }

        public ObservableCollection<ContactListItem> ContactListItems
        {
            get
            {
                return m_ContactListItems;
            }
            set
            {
                m_ContactListItems = value;
            }
        }

        /// <summary>
        /// Every read points the view source at the current ContactListItems, so a collection
        /// swapped in through the setter, which raises no change notification, is picked up on the
        /// next read.
        /// </summary>
        public CollectionViewSource ContactList
        {
            get
            {
                if (m_contactList == null) m_contactList = new CollectionViewSource();

                m_contactList.Source = ContactListItems;

                return m_contactList;
            }
        }

        public WriteEMailViewModel Parent { set { m_parent = value; } }
        private WriteEMailViewModel m_parent;

        public ContactListItem CurrentSelectedContact
        {            
            get { return m_currentSelectedContact; }

            set
            {
                // A null value with at least one item selects the first item. Example: with 3
                // items, clearing the selection puts item 0 back and raises the notification. With
                // no items, a null value goes to the else branch and is stored.
                if (value == null && m_ContactListItems.Count > 0)
                {
                    m_currentSelectedContact = m_ContactListItems[0];
                    base.RaisePropertyChanged("CurrentSelectedContact");
                }
                else
                {
                    // The notification is raised only when the value really changes.
                    if (value != m_currentSelectedContact)
                    {
                        m_currentSelectedContact = value;
                        base.RaisePropertyChanged("CurrentSelectedContact");
                    }
                }
            }
        }
        private ContactListItem m_currentSelectedContact;

        public SelectContactsViewModel()
        {                       
        }

       #region BackToEMailCmd

       private RelayCommand cmdBackToEMail;

        public ICommand BackToEMailCmd
        {
            get
            {
                if (cmdBackToEMail == null)
                    cmdBackToEMail = new RelayCommand(BackToEMail);

                return cmdBackToEMail;
            }
        } 

        private void BackToEMail()
        {
            // Guards against a collection set to null through the ContactListItems setter.
            if (m_ContactListItems != null)
            {
                // The recipients are copied with ToList, so that Remove inside the loop does not
                // change the sequence being enumerated. Every recipient the address book already
                // knows is dropped, because the loop below adds back only the ones still selected.
                // Example: Recipients {A, X}, with only A in the address book and B selected, ends
                // as {X, B}.
                foreach (Contact contact in this.m_parent.EMail.Recipients.ToList())
                {
                    if (UserData.AdressBook.CheckContactAlreadyExits(contact))
                        m_parent.EMail.Recipients.Remove(contact);
                }

                // The Contains check keeps a selected contact from being added twice.
                foreach (Contact contact in SelectedContacts)
                {
                    if (!m_parent.EMail.Recipients.Contains(contact))
                        m_parent.EMail.Recipients.Add(contact);
                }

                // The parent editor is shown again first, and then its window-title command is
                // sent.
                Messenger.Instance.Send(m_parent as ViewModelBase, "cmdSetCurrentContent");
                Messenger.Instance.Send( m_parent.CmdSetWindowTitle);                
            }
        }
        #endregion

        #region ShowCmd 

        private RelayCommand cmdShow;

        public ICommand ShowCmd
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
            if (m_ContactListItems != null)
            {
                // Shows this view model as the current content, then sets the header for contact
                // selection.
                Messenger.Instance.Send(this as ViewModelBase, "cmdSetCurrentContent");
                Messenger.Instance.Send("cmdSetHeaderSelectContacts");
            }
        }
        #endregion

        #region ContactSelected
             private RelayCommand cmdSelectContact;

            public ICommand SelectContactCommand
            {
                get
                {
                    if (cmdSelectContact == null)                  
                       cmdSelectContact = new RelayCommand(SelectContact);

                    return cmdSelectContact;

                }          
            }

            /// <summary>
            /// Flips the flag on the highlighted item. Nothing happens when no item is highlighted.
            /// </summary>
            private void SelectContact()
            {
                if (CurrentSelectedContact != null)
                {
                    CurrentSelectedContact.IsSelected = !CurrentSelectedContact.IsSelected;
                }
            }

    
            #region Command - CurrentContactSelected

            private RelayCommand<ContactListItem> m_currentContactSelectedCmd;

            public ICommand CurrentContactSelectedCommand
            {
                get
                {
                    if (m_currentContactSelectedCmd == null)
                        m_currentContactSelectedCmd = new RelayCommand<ContactListItem>((parameter) =>
                        {
                            CurrentSelectedContact = parameter;
                        }

                     );
                    return m_currentContactSelectedCmd;
                }
            }

        #endregion 
        #endregion
    }
}
