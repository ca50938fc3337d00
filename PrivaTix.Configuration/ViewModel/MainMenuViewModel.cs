/*
 * Backs the main menu. Each command is created on first read and reused. When run, the navigation
 * commands ask the host through Messenger to show a view named by string and to set the matching
 * header. The close command shuts down the application.
 */
using System.Windows;
using System.Windows.Input;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.Configuration.ViewModel {

    [LocatorAttribute("MainMenuView")]
    public class MainMenuViewModel : ViewModelBase {

        #region Commands
        /// <summary>
        /// All command fields stay null until their property is read, then keep the same
        /// RelayCommand instance for every later read.
        /// </summary>
        private RelayCommand cmdShowEMailAccounts;
        public ICommand ShowEMailAccountsCommand {
            get {
                if (cmdShowEMailAccounts == null) {
                    cmdShowEMailAccounts = new RelayCommand(ShowEMailAccounts);
                }
                return cmdShowEMailAccounts;
            }
        }

        private RelayCommand cmdShowUserSettings;
        public ICommand ShowUserSettingsCommand {
            get {
                if (cmdShowUserSettings == null) {
                    cmdShowUserSettings = new RelayCommand(ShowUserSettings);
                }
                return cmdShowUserSettings;
            }
        }

        private RelayCommand cmdGeneralSettings;
        public ICommand ShowGeneralSettingsCommand {
            get {
                if (cmdGeneralSettings == null) {
                    cmdGeneralSettings = new RelayCommand(ShowGeneralSettings);
                }
                return cmdGeneralSettings;
            }
        }

        private RelayCommand cmdClosePrivaTixConfiguration;
        public ICommand ClosePrivaTixCommand {
            get {
                if (cmdClosePrivaTixConfiguration == null) {
                    cmdClosePrivaTixConfiguration = new RelayCommand(ClosePrivaTix);
                }
                return cmdClosePrivaTixConfiguration;
            }
        }


        /// <summary>
        /// The content switch is sent before the header message, the same order the other view
        /// models use when navigating.
        /// </summary>
        private void ShowEMailAccounts() {
            Messenger.Instance.Send<string>("ManageEMailAccountsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderManageEMailAccounts");
        }

        private void ShowUserSettings() {
            Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderUserSettings");
        }

        private void ShowGeneralSettings() {           
        }

        /// <summary>
        /// Shutdown ends the whole WPF application rather than returning to another view.
        /// </summary>
        private void ClosePrivaTix() {
            // Close PrivaTix
            Application.Current.Shutdown();
        }
        #endregion
    }
}
