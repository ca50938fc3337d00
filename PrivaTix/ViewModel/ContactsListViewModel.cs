/*
 * Shows the address book's contacts as a list of EditContactViewModel items and lets the user pick
 * one to edit or delete, depending on ActionModus. Show publishes this view model as the current
 * content, sends the header for the mode and calls Load. Load rereads the address book and
 * rebuilds the shared item collection in place. Each item gets this instance as its parent, so its
 * own commands can navigate back here. Other view models ask for a fresh list by sending
 * "cmdUpdateContactList", which the constructor routes to Load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Input;
using System.Windows.Data;

using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.ViewModel;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Common.Model;

namespace PrivaTix.ViewModel
{
    [Locator("ContactsListView")]
    public class ContactsListViewModel : ViewModelBase
    {
        #region members
            #region private
                /// <summary>
                /// Item list behind ContactsList and Contacts. It is created on first use and
                /// afterwards only cleared and refilled by Load, so the same instance stays bound.
                /// </summary>
                private ObservableCollection<EditContactViewModel> m_contactList;
                /// <summary>
                /// Selected item. It is set by ContactSelectedCommand, or filled in by the getter's
                /// fallback to the first item.
                /// </summary>
                private EditContactViewModel m_currentSelectedContact;
                /// <summary>
                /// Chooses which header Show sends, and which header an edited item sends when it
                /// returns to this list.
                /// </summary>
                private ActionMode m_mode;
            #endregion
            #region RelayCommand
                private RelayCommand<EditContactViewModel> m_contactSelectedCmd;
            #endregion
            #region Navigation
                private RelayCommand cmdShowMainMenu;
                private RelayCommand cmdShowContactsMenu;
            #endregion
            #region ICommand
                private RelayCommand cmdExecuteAction;
                private RelayCommand cmdExecuteAction2;
                private RelayCommand cmdShow;
            #endregion
        #endregion

        #region members
            #region private
                /// <summary>
                /// One CollectionViewSource for the lifetime of the view model; its Source is
                /// pointed at the item list each time Contacts is read.
                /// </summary>
                private CollectionViewSource m_contacts = new CollectionViewSource();
            #endregion
        #endregion
        public ContactsListViewModel()
        {
            // The messenger calls Update for "cmdUpdateContactList", which EditContactViewModel
            // sends after undoing edits, so the list reloads from the address book.
            Messenger.Instance.Register(this, "cmdUpdateContactList", Update);
        }

        #region properties

            public EditContactViewModel CurrentSelectedContact
            {
                get 
                {
                    // When nothing is selected yet, the first item becomes the selection, so
                    // EditContact and DeleteContact act on it. On an empty list the result stays
                    // null and both commands show the no-selection warning. Reading ContactsList
                    // first also makes sure the backing list exists before it is indexed.
                    if (ContactsList.Count > 0 && m_currentSelectedContact == null)
                    {
                        m_currentSelectedContact = m_contactList[0];
                    }
                    return m_currentSelectedContact; 
                }
                set { if (m_currentSelectedContact != value) m_currentSelectedContact = value; }
            }
        
            public ActionMode ActionModus
            {
                get
                {
                    return m_mode;
                }
                set
                {
                    // The guard keeps PropertyChanged from firing when the same mode is set again.
                    if (m_mode != value)
                    {
                        m_mode = value;
                        RaisePropertyChanged("ActionModus");
                    }
                }
            }

            public CollectionViewSource Contacts
            { 
                get 
                {
                    // Reassigning Source on every read keeps the view tied to the current list
                    // instance, which Load keeps the same after its first run.
                    this.m_contacts.Source = this.ContactsList;
                    return this.m_contacts;
                } 
             }

            #region private
                private ObservableCollection<EditContactViewModel> ContactsList
                {
                    get
                    {
                        // Lazy creation lets HasData and CurrentSelectedContact be read before the
                        // first Load.
                        if (m_contactList == null)
                        {
                            m_contactList = new ObservableCollection<EditContactViewModel>();
                        }

                        return m_contactList;
                    }
                }
            #endregion
        #endregion

        #region methodes
            #region private
                private void Update()
                {
                    // Messenger callback target; it only reloads.
                    this.Load();
                }
            #endregion
        #endregion

        #region members
            #region RelayCommands
                #region Navigation
                    #region ICommands
                        public ICommand ShowMainMenuCommand
                        {
                            get
                            {
                                // Each command is created once on first read and then reused, so
                                // bindings always receive the same instance.
                                if (this.cmdShowMainMenu == null)
                                    this.cmdShowMainMenu = new RelayCommand(ShowMainMenu);
                                return this.cmdShowMainMenu;
                            }
                        }

                        public ICommand ShowContactsMenuCommand
                        {
                            get
                            {
                                if (this.cmdShowContactsMenu == null)
                                    this.cmdShowContactsMenu = new RelayCommand(ShowContactsMenu);
                                return this.cmdShowContactsMenu;
                            }
                        }
                    #endregion
                    #region private
                        private void ShowMainMenu()
                        {
                            // The content switch by view name is sent before the header message.
                            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                            Messenger.Instance.Send("cmdSetHeaderMainMenu");
                        }

                        private void ShowContactsMenu()
                        {
                            Messenger.Instance.Send<string>("ContactsMenuView", "cmdSetCurrentContentByName");
                            Messenger.Instance.Send("cmdSetHeaderContactsMenu");
                        }
                    #endregion
                #endregion
                #region ICommand
                    #region RelayCommand<T>
                        public ICommand ContactSelectedCommand
                        {
                            get
                            {
                                if (this.m_contactSelectedCmd == null)
                                    this.m_contactSelectedCmd = new RelayCommand<EditContactViewModel>(
                                        (parameter) =>
                                        {
                                            // The command parameter is the item to select; it
                                            // becomes the selection used by the edit and delete
                                            // actions.
                                            this.CurrentSelectedContact = parameter;
                                        });
                                return this.m_contactSelectedCmd;
                            }
                        }
                    #endregion
                    #region ICommands
                        public ICommand ShowCommand
                        {
                            get
                            {
                                if (this.cmdShow == null)
                                    this.cmdShow = new RelayCommand(Show);
                                return this.cmdShow;
                            }
                        }
                    #endregion
                    #region ICommands
                        public ICommand ExecuteActionCommand
                        {
                            get
                            {
                                // The first action edits the selected contact;
                                // ExecuteAction2Command below deletes it.
                                if (this.cmdExecuteAction == null)
                                    this.cmdExecuteAction = new RelayCommand(EditContact);
                                return this.cmdExecuteAction;
                            }
                        }

                        public ICommand ExecuteAction2Command
                        {
                            get
                            {
                                if (this.cmdExecuteAction2 == null)
                                    this.cmdExecuteAction2 = new RelayCommand(DeleteContact);
                                return this.cmdExecuteAction2;
                            }
                        }
                    #endregion

                    #region private
                        private void Show()
                        {
                            // This instance is published as the current content before the header
                            // and the reload, so the view bound to it receives the refreshed
                            // items.
                            Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");

                            // Any mode other than ActionMode.Edit gets the delete header.
                            if (ActionModus == ActionMode.Edit)
                                Messenger.Instance.Send("cmdSetHeaderEditContacts");
                            else
                                Messenger.Instance.Send("cmdSetHeaderDeleteContacts");

                            Load();
                        }

                        private void EditContact()
                        {
                            // Reading CurrentSelectedContact may pick the first item here, so this
                            // check only fails when nothing was selected and the list is empty.
                            if (CurrentSelectedContact != null)
                            {
                                // The item's EditContactCmd registers its contact with the
                                // UndoManager and makes that item the current content. The edit
                                // header below is sent even when CanExecute refuses.
                                if (CurrentSelectedContact.EditContactCmd.CanExecute(null))
                                {
                                    CurrentSelectedContact.EditContactCmd.Execute(null);
                                }

                                Messenger.Instance.Send("cmdSetHeaderEditContact");
                            }
                            else
                            {
                                MessageBox.Show(Translations["PrivaTix.ContactsListView.DlgNoContactSelected.Text"],
                                    Translations["PrivaTix.ContactsListView.DlgNoContactSelected.Title"], MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }

                        private void DeleteContact()
                        {
                            // Both the item and its Contact must exist; otherwise the no-selection
                            // warning is shown instead.
                            if (CurrentSelectedContact != null && CurrentSelectedContact.Contact != null)
                            {
                                // The translated text receives the first name and last name as
                                // format arguments 0 and 1.
                                string strMessage = string.Format(Translations["PrivaTix.ContactsListView.DlgDeleteContact.Text"], CurrentSelectedContact.Contact.FirstName, CurrentSelectedContact.Contact.LastName);

                                MessageBoxResult result = MessageBox.Show(strMessage, Translations["PrivaTix.ContactsListView.DlgDeleteContact.Title"],
                                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                                // Wenn ja angeklickt wurde, dann UserData aktualisieren
                                if (result == MessageBoxResult.Yes)
                                {
                                    // UserData aktualisieren
                                    try
                                    {
                                        // The address book decides how the contact is removed. Any
                                        // exception it throws is logged and shown as an error
                                        // dialog instead of leaving the method.
                                        UserData.AdressBook.DeleteContact(CurrentSelectedContact.Contact);
                                    }
                                        // Sollte er Kontakt nicht in der UserData enthalten sein, ist ein Fehler aufgetretten
                                    catch (Exception ex)
                                    {
                                        this.Logger.Error("[DeleteContact] " + ex.Message);
                                        MessageBox.Show(Translations["PrivaTix.ContactsListView.DlgDeleteContactError.Text"],
                                            Translations["PrivaTix.ContactsListView.DlgDeleteContactError.Title"],
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                                    }

                                    // ContactList aktualisieren
                                    CurrentSelectedContact = null;
                                    // The selection is cleared first, so the getter falls back to
                                    // the first item of the reloaded list. The reload runs whether
                                    // or not the deletion succeeded.
                                    this.Load();
                                }
                            }
                            else
                            {
                                MessageBox.Show(Translations["PrivaTix.ContactsListView.DlgNoContactSelected.Text"],
                                    Translations["PrivaTix.ContactsListView.DlgNoContactSelected.Title"], MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }

                        private void Load()
                        {
                            // Clearing instead of replacing keeps the collection instance that
                            // Contacts and the view already hold.
                            if (m_contactList == null)
                                m_contactList = new ObservableCollection<EditContactViewModel>();
                            else
                                m_contactList.Clear();

                            // Adressbuch neu laden 
                            UserData.AdressBook.LoadAdressBook();

                            // Adressbbuch Kontakte abrufen
                            List<Contact> cs = UserData.AdressBook.Contacts;

                            // A null or empty contact list leaves the collection empty, so HasData
                            // becomes false.
                            if (cs != null && cs.Count > 0)
                            {
                                EditContactViewModel tmpEditContactVM;

                                foreach (Contact con in cs)
                                {
                                    // Null entries are skipped, so the item count can be lower
                                    // than the address book's count.
                                    if (con != null)
                                    {
                                        tmpEditContactVM = new EditContactViewModel();
                                        // Setting Parent makes the item's back-button text and
                                        // return navigation point at this list.
                                        tmpEditContactVM.Parent = this;
                                        tmpEditContactVM.Contact = con;

                                        m_contactList.Add(tmpEditContactVM);
                                    }
                                }
                            }

                            // HasData depends on the item count, so its change is announced after
                            // every reload; the collection announces its own item changes.
                            RaisePropertyChanged("HasData");
                        }
                    #endregion
                #endregion
           #endregion
            #region Anzeigeoptionen
                public bool HasData
                {
                    // True only while at least one item is loaded. For example, three contacts
                    // with one null entry give two items and true.
                    get { return (this.ContactsList.Count > 0); }
                }
           #endregion
        #endregion
    }
}
