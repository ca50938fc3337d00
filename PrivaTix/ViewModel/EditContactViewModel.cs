/*
 * Backs the view that shows and edits one Contact, opened from the contacts list, from a read-mail
 * view, or with no such parent. The parent set through Parent decides every return target and the
 * back-button text. With a list parent, the return goes to the list with an edit or delete header;
 * with a read-mail parent it goes back to the mail; otherwise it goes to the contacts menu.
 * EditContact registers the contact with the UndoManager and shows this view. The two menu
 * commands undo and unregister the contact, first asking for confirmation when it has changes, and
 * send "cmdUpdateContactList" so the list reloads. SaveContact validates, then adds or updates the
 * contact in the address book and returns to the parent.
 */
using System;

using System.Windows;
using System.Windows.Input;

using Microsoft.Win32;

using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Undo;
using PrivaTix.Mvvm.ViewModel;
using PrivaTix.Mvvm.Messaging;

using PrivaTix.Common.Model;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Exceptions;

namespace PrivaTix.ViewModel
{
    [Locator("EditContactView")]
    public class EditContactViewModel : UndoViewModel
    {
        #region members
            #region private
                #region model
                    /// <summary>
                    /// The model being shown; null makes HasData false.
                    /// </summary>
                    private Contact mContact;
                #endregion
                #region tools
                    /// <summary>
                    /// Set only through the write-only Parent property. Its runtime type decides
                    /// the return target and the back-button text.
                    /// </summary>
                    private ViewModelBase mParent;
                    /// <summary>
                    /// Read here only for the font size that MaxHeight derives from.
                    /// </summary>
                    private UserSettings userSettings = new UserSettings();
                #endregion
                #region RelayCommands
                    private RelayCommand cmdChoosePicture;
                    private RelayCommand cmdEditContact;
                    private RelayCommand cmdShowMainMenu;
                    private RelayCommand cmdShowContactsMenu;
                    private RelayCommand cmdSaveContact;
                #endregion
            #endregion
            #region properties
                #region model
                    public Contact Contact
                    {
                        get { return this.mContact; }
                        set
                        {
                            // Reference comparison, so assigning the same object again raises no
                            // notifications.
                            if (this.mContact == value)
                                return;

                            this.mContact = value;

                            RaisePropertyChanged("Contact");
                            // HasData derives from Contact, so it is announced together with it.
                            RaisePropertyChanged("HasData");
                        }
                    }
                #endregion
                #region tools
                    public bool IsParentListView
                    {
                        get
                        {
                            // Only a ContactsListViewModel parent counts; a null parent gives
                            // false.
                            if (mParent is ContactsListViewModel)
                                return true;
                            
                                return false;
                        }
                    }

                    public double MaxHeight
                    {
                        get
                        {
                            // The font size is converted to a whole number, then 25 is added. For
                            // example, a font size of 14 gives 39.
                            return Convert.ToInt32(userSettings.FontSize) + 25;
                        }
                    }

                    private bool IsParentReadEMailView
                    {
                        get
                        {
                            if (mParent is ReadEMailViewModel)
                                return true;

                            return false;
                        }
                    }

                    public string ReturnButtonText
                    {
                        get
                        {
                            // The list parent is checked before the read-mail parent; with
                            // neither, the text points back to the contacts menu.
                            if (IsParentListView)
                            {
                                return Translations["PrivaTix.EditContactView.BackToContactList.Text"];
                            }
                            else if (IsParentReadEMailView)
                            {
                                return Translations["PrivaTix.EditContactView.BackToEMail.Text"];
                            }
                            else
                            {
                                return Translations["PrivaTix.Common.Contacts.BtnBackToContactsMenu.Text"];
                            }   
                        }
                    }

                    /// <summary>
                    /// Write-only. Both dependent properties are announced because both are
                    /// computed from mParent. ReturnButtonText also covers IsParentReadEMailView,
                    /// which is private and has no notification of its own.
                    /// </summary>
                    public ViewModelBase Parent
                    {
                        set
                        {
                            mParent = value;

                            RaisePropertyChanged("IsParentListView");
                            RaisePropertyChanged("ReturnButtonText");
                        }
                    }
                #endregion

                public bool HasData
                {
                    get 
                    { 
                        // True whenever a Contact is set. ShowContactsMenu clears it on leaving,
                        // which turns this false.
                        return (Contact != null ); 
                    }
                }
            #endregion
            #region RelayCommands
                #region ICommands
                    public ICommand ShowMainMenuCmd
                    {
                        get
                        {
                            // Commands are created on first read and reused afterwards.
                            if (this.cmdShowMainMenu == null)
                                this.cmdShowMainMenu = new RelayCommand(ShowMainMenu);
                            return this.cmdShowMainMenu;
                        }
                    }

                    public ICommand ShowContactsMenuCmd
                    {
                        get
                        {
                            if (this.cmdShowContactsMenu == null)
                                this.cmdShowContactsMenu = new RelayCommand(ShowContactsMenu);
                            return this.cmdShowContactsMenu;
                        }
                    }

                    public ICommand SaveContactCmd
                    {
                        get
                        {
                            if (this.cmdSaveContact == null)
                                this.cmdSaveContact = new RelayCommand(SaveContact);
                            return this.cmdSaveContact;
                        }
                    }

                    /// <summary>
                    /// ContactsListViewModel.EditContact runs this on the selected item after a
                    /// CanExecute check.
                    /// </summary>
                    public ICommand EditContactCmd
                    {
                        get
                        {
                            if (this.cmdEditContact == null)
                                this.cmdEditContact = new RelayCommand(EditContact);
                            return this.cmdEditContact;
                        }
                    }

                    public ICommand ChoosePictureCmd
                    {
                        get
                        {
                            if (this.cmdChoosePicture == null)
                                this.cmdChoosePicture = new RelayCommand(ChoosePicture);
                            return this.cmdChoosePicture;
                        }
                    }
                #endregion
            #endregion
        #endregion
        #region constructor / destructor
            /// <summary>
            /// Nothing is set up here; the creator assigns Contact and Parent, as
            /// ContactsListViewModel.Load does.
            /// </summary>
            public EditContactViewModel() { }

            ~EditContactViewModel()
            {
                // Runs on the finalizer thread at a time the garbage collector chooses. It passes
                // whatever Contact holds then, which is null after ShowContactsMenu has cleared
                // it.
                UndoManager.Instance.Unregister(this.Contact);
            }
        #endregion
        #region methodes
            #region RelayCommands
                private void ShowMainMenu()
                {
                    // Expects Contact to be set, since HasChanges is read from it directly. With
                    // changes the user must confirm discarding them; answering No leaves the view
                    // and the edits as they are.
                    if (Contact.HasChanges)
                    {

                        if (System.Windows.MessageBoxResult.Yes == MessageBox.Show(Translations["PrivaTix.EditContactView.ContactHasChangesDialog.Text"], Translations["PrivaTix.EditContactView.ContactHasChangesDialog.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                        {
                            // Undo all changes
                            UndoManager.Instance.Undo(this.Contact);
                            // Undo is called before Unregister, while the contact is still
                            // registered with the UndoManager.
                            UndoManager.Instance.Unregister(this.Contact);

                            // The contacts list rebuilds its items from a fresh LoadAdressBook
                            // call.
                            Messenger.Instance.Send("cmdUpdateContactList");
                         
                            //switch to main menu
                            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                            Messenger.Instance.Send("cmdSetHeaderMainMenu");
                        }
                    }
                    else
                    {
                        // Undo all changes
                        UndoManager.Instance.Undo(this.Contact);
                        // Without changes, the same undo, unregister, reload and switch run with
                        // no question asked.
                        UndoManager.Instance.Unregister(this.Contact);

                        Messenger.Instance.Send("cmdUpdateContactList");

                        //switch to main menu
                        Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
                        Messenger.Instance.Send("cmdSetHeaderMainMenu");
                    }
                }

                private void ShowContactsMenu()
                {
                    // Same confirmation rule as ShowMainMenu; the return target then follows the
                    // parent, as in SaveContact.
                    if (Contact.HasChanges)
                    {
                        if (System.Windows.MessageBoxResult.Yes == MessageBox.Show(Translations["PrivaTix.EditContactView.ContactHasChangesDialog.Text"], Translations["PrivaTix.EditContactView.ContactHasChangesDialog.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                        {
                            // Undo all changes
                            UndoManager.Instance.Undo(this.Contact);
                            UndoManager.Instance.Unregister(this.Contact);

                            Messenger.Instance.Send("cmdUpdateContactList");

                            if (IsParentListView)
                            {
                                Messenger.Instance.Send<ViewModelBase>(mParent, "cmdSetCurrentContent");

                                // In this branch the reload message is sent a second time, after
                                // the list has become the current content again.
                                Messenger.Instance.Send("cmdUpdateContactList");

                                // The cast is guarded by IsParentListView; the list's mode picks
                                // the header.
                                if (((ContactsListViewModel)mParent).ActionModus == ActionMode.Edit)
                                    Messenger.Instance.Send("cmdSetHeaderEditContact");
                                else
                                    Messenger.Instance.Send("cmdSetHeaderDeleteContact");
                            }
                            else if (IsParentReadEMailView)
                            {
                                // A read-mail parent gets its view back with the read-mail header.
                                Messenger.Instance.Send<ViewModelBase>(mParent, "cmdSetCurrentContent");

                                Messenger.Instance.Send("cmdSetHeaderReadEMail");
                            }
                            else
                            {
                                // Without a list or read-mail parent, the contacts menu is shown
                                // by view name.
                                Messenger.Instance.Send<string>("ContactsMenuView", "cmdSetCurrentContentByName");
                                Messenger.Instance.Send("cmdSetHeaderContactsMenu");
                            }

                            // Clearing the contact after navigating makes HasData false for this
                            // instance.
                            Contact = null;
                        }
                    }
                    else
                    {
                        // Undo all changes
                        UndoManager.Instance.Undo(this.Contact);
                        UndoManager.Instance.Unregister(this.Contact);
                        Messenger.Instance.Send("cmdUpdateContactList");

                        // The same return targets as the branch above.
                        if (IsParentListView)
                        {
                            Messenger.Instance.Send<ViewModelBase>(mParent, "cmdSetCurrentContent");

                            if (((ContactsListViewModel)mParent).ActionModus == ActionMode.Edit)
                                Messenger.Instance.Send("cmdSetHeaderEditContact");
                            else
                                Messenger.Instance.Send("cmdSetHeaderDeleteContact");
                        }
                        else if (IsParentReadEMailView)
                        {
                            Messenger.Instance.Send<ViewModelBase>(mParent, "cmdSetCurrentContent");

                            Messenger.Instance.Send("cmdSetHeaderReadEMail");
                        }
                        else
                        {
                            Messenger.Instance.Send<string>("ContactsMenuView", "cmdSetCurrentContentByName");
                            Messenger.Instance.Send("cmdSetHeaderContactsMenu");
                        }

                        Contact = null;
                    }
                }

                /// <summary>
                /// Nothing is saved and the view stays open without a message in three cases: the
                /// address book has no contact list, Contact is null, or Validate returns false.
                /// Exceptions other than the three caught below leave the method.
                /// </summary>
                private void SaveContact()
                {
                    try
                    {
                        // Überprüfen, ob Adressbuch gültig ist und Kontakt nicht null
                        if (UserData.AdressBook.Contacts != null && Contact != null)
                        {
                            // Überprüfen den Kontakt gültig ist
                            if (Contact.Validate()) 
                            {
                                // Überprüfen ob der Kontakt bereits vorhanden ist
                                if (UserData.AdressBook.CheckContactAlreadyExits(Contact) == false)
                                {
                                    // Wenn der Kontakt noch nicht vorhanden ist diesen 
                                    // neuen Kontakt in das Adressbuch hinzufügen
                                    UserData.AdressBook.AddContact(this.Contact);
                                }
                                else
                                {
                                    // Wenn der Kontakt bereits vorhanden ist diesen 
                                    // Kontakt im Adressbuch Überschreiben
                                    UserData.AdressBook.UpdateContact(this.Contact);
                                }

                                // Ansicht zurück auf die Kontaktliste setzen

                                if (IsParentListView)
                                {
                                    // No "cmdUpdateContactList" is sent when saving. The list
                                    // therefore keeps its item objects, and with a list parent
                                    // this instance is one of them, holding the edited contact.
                                    Messenger.Instance.Send<ViewModelBase>(mParent, "cmdSetCurrentContent");

                                    if (((ContactsListViewModel)mParent).ActionModus == ActionMode.Edit)
                                        Messenger.Instance.Send("cmdSetHeaderEditContact");
                                    else
                                        Messenger.Instance.Send("cmdSetHeaderDeleteContact");
                                }
                                else if (IsParentReadEMailView)
                                {
                                    Messenger.Instance.Send<ViewModelBase>(mParent, "cmdSetCurrentContent");

                                    Messenger.Instance.Send("cmdSetHeaderReadEMail");
                                }
                                else
                                {
                                    Messenger.Instance.Send<string>("ContactsMenuView", "cmdSetCurrentContentByName");
                                    Messenger.Instance.Send("cmdSetHeaderContactsMenu");
                                }
                            } 
                        }
                    }
                    // Wenn die Eigenschaft einer eMail Adresse ungültig ist
                    catch (EMailAddressNotValidException ex)
                    {
                        // The exception message is inserted into the translated text as format
                        // argument 0, and the case is then logged as a warning.
                        MessageBox.Show(string.Format(Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Text"], ex.Message), Translations["PrivaTix.Exceptions.EMailAddressNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                        Logger.Warn("[SaveContact] Invalid E-Mail: " + ex.Message);
                    }
                    // Wenn der Kontakt ungültig ist
                    catch (ContactNotValidException ex)
                    {
                        // Each caught case shows its own translated dialog and logs a warning. The
                        // view stays open so the input can be corrected.
                        MessageBox.Show(Translations["PrivaTix.Exceptions.ContactNotValidException.Text"], Translations["PrivaTix.Exceptions.ContactNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        Logger.Warn("[SaveContact] Invalid First or Lastname" + ex.Message);
                    }
                    // Wenn der Kontakt bereits in Ordnung vorhanden ist
                    catch (ContactEmailNotValidException ex)
                    {
                        MessageBox.Show(Translations["PrivaTix.Exceptions.ContactEmailNotValidException.Text"], Translations["PrivaTix.Exceptions.ContactEmailNotValidException.Title"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        Logger.Warn("[SaveContact] EmailDouble" + ex.Message);
                    }
                }

                private void EditContact()
                {
                    // Without a contact nothing is registered and no navigation happens.
                    if (Contact != null)
                    {
                        // Registration comes before the view is shown, so the contact is
                        // registered when the menu commands later call Undo and Unregister.
                        UndoManager.Instance.Register(this.Contact);
                        // No header is sent here; ContactsListViewModel.EditContact sends it after
                        // running this command.
                        Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");
                    }
                }

                private void ChoosePicture()
                {
                    try
                    {
                        OpenFileDialog dlg = new OpenFileDialog();
                        dlg.Title = Translations["PrivaTix.EditContactView.DialogChoosePicture.Title"];
                        dlg.Filter = Translations["PrivaTix.EditContactView.DialogChoosePicture.Filter"];
                        bool? result = dlg.ShowDialog();
                        // GetValueOrDefault returns false for a null result, so only a dialog that
                        // returned true goes on.
                        if ((result.GetValueOrDefault()) && result.HasValue)
                        {
                            // A null or empty file name leaves the picture path unchanged.
                            if (dlg.FileName != null && dlg.FileName != "")
                            {
                                this.Contact.ImageFilePath = dlg.FileName;
                                // Contact is announced again so that bindings going through it
                                // re-read the new image path.
                                RaisePropertyChanged("Contact");
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // The error is logged before being rethrown to the command's caller.
                        this.Logger.Error("[ChoosePicture]" + ex.Message);
                        // Rethrowing with throw ex resets the stack trace to this method.
                        throw ex;
                    }
                }
            #endregion
        #endregion
    }
}
