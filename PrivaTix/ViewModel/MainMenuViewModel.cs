/*
 * Holds the commands behind the main menu. Two of them switch the shown content by sending a view
 * name and then a header message through the shared Messenger. One opens the e-mail editor on a
 * new, empty EMail, and one ends the application. Each command object is created on the first read
 * of its property.
 */
using System.Windows;
using System.Windows.Input;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.ViewModel
{   
    [Locator("MainMenuView")]
    public class MainMenuViewModel : ViewModelBase      
    {
        private PrivaTix.Common.Configs.UserSettings userSettings = new Common.Configs.UserSettings();

        #region ShowEMailsMenuCommand

        private RelayCommand cmdShowEMailsMenu;

        public ICommand ShowEMailsMenuCommand
        {
            get
            {
                // Created on the first read and then kept, so every binding gets the same command
                // instance.
                if (cmdShowEMailsMenu == null)
                    cmdShowEMailsMenu = new RelayCommand(ShowEMailsMenu );

                return cmdShowEMailsMenu;
            }
        }

        private void ShowEMailsMenu()
        {
            // The content is switched first, by name, and then the header is set with a separate
            // message.
            Messenger.Instance.Send("EMailsMenuView" , "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderEMailsMenu");
        }
        #endregion


        #region WriteEMailCommand

        private RelayCommand cmdShowEMailEditor;

        public ICommand WriteEMailCommand 
        {
            get
            {
                if (cmdShowEMailEditor == null)
                    cmdShowEMailEditor = new RelayCommand(ShowEMailEditor);

                return cmdShowEMailEditor;
            }
        }

        private void ShowEMailEditor()
        {
            // Each call builds a fresh editor view model around a new, empty EMail. It sets Parent
            // to this menu before running the editor's ShowCmd, and only runs it when CanExecute
            // allows.
            WriteEMailViewModel writeEmail = new WriteEMailViewModel();
                writeEmail.EMail = new EMail();
            writeEmail.Parent = this;
            if (writeEmail.ShowCmd.CanExecute(null))
                writeEmail.ShowCmd.Execute(null);
        }

        #endregion


        #region ShowContactMenuCommand

        private RelayCommand cmdShowManageContactsMenu;

        public ICommand ShowContactMenuCommand
        {
            get
            {
                if (cmdShowManageContactsMenu == null)
                    cmdShowManageContactsMenu = new RelayCommand(ShowContactMenu );

                return cmdShowManageContactsMenu;
            }
        }

        private void ShowContactMenu()
        {
            Messenger.Instance.Send("ContactsMenuView" , "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderContactsMenu");
        }
        #endregion


        #region ClosePrivaTixCommand

        private RelayCommand cmdClosePrivaTix;

        public ICommand ClosePrivaTixCommand
        {
            get
            {
                if (cmdClosePrivaTix == null)
                    cmdClosePrivaTix = new RelayCommand(ClosePrivaTix);

                return cmdClosePrivaTix;
            }
        }

        private void ClosePrivaTix()
        {
            // Shuts down the whole application, not only the current window.
            Application.Current.Shutdown();
        }
        #endregion
    }
}
