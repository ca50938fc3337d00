/*
 * Backs the user-settings submenu. Each command first switches the host to a named view, then
 * sends a load message so that view's data is refreshed, and finally sets the header. ShowMainMenu
 * returns to the main menu without any load step. All commands are created on first read and
 * reused afterwards.
 */
using System.Windows.Input;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;

namespace PrivaTix.Configuration.ViewModel {
    [LocatorAttribute("UserSettingsView")]
    public class UserSettingsViewModel : ViewModelBase {
        #region Commands

        #region ManageFontSettingsCommand

        /// <summary>
        /// Created lazily on first read, as are the other commands here.
        /// </summary>
        private RelayCommand cmdManageFontSettings;
        public ICommand ManageFontSettingsCommand {
            get {
                if (cmdManageFontSettings == null) {
                    cmdManageFontSettings = new RelayCommand(ManageFontSettings);
                }

                return cmdManageFontSettings;
            }
        }

        /// <summary>
        /// cmdLoadUserSettings is sent on every call, after the content switch, so its listener
        /// reloads on each visit rather than only the first.
        /// </summary>
        public void ManageFontSettings() {
            Messenger.Instance.Send<string>("FontSettingsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdLoadUserSettings");
            Messenger.Instance.Send("cmdSetHeaderFontAndLanguageSettings");
        }
        #endregion


        #region ManageSymbolsCommand
        private RelayCommand cmdManageSymbols;
        public ICommand ManageSymbolsCommand {
            get {
                if (cmdManageSymbols == null) {
                    cmdManageSymbols = new RelayCommand(ManageSymbols);
                }
                return cmdManageSymbols;
            }
        }

        /// <summary>
        /// Same order as ManageFontSettings: switch content, send cmdLoadSymbols, then set the
        /// header.
        /// </summary>
        public void ManageSymbols() {
            Messenger.Instance.Send<string>("ManageSymbolsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdLoadSymbols");
            Messenger.Instance.Send("cmdSetHeaderManageSymbols");
        }
        #endregion


        #region ManageTextsCommand
        private RelayCommand cmdManageTexts;
        public ICommand ManageTextsCommand {
            get {
                if (cmdManageTexts == null) {
                    cmdManageTexts = new RelayCommand(ManageTexts);
                }
                return cmdManageTexts;
            }
        }

        /// <summary>
        /// Same pattern, with cmdLoadTranslations as the load step between content switch and
        /// header.
        /// </summary>
        public void ManageTexts() {
            Messenger.Instance.Send<string>("ManageTextsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdLoadTranslations");            
            Messenger.Instance.Send("cmdSetHeaderManageTexts");
        }
        #endregion


        #region ShowMainMenu
        private RelayCommand cmdShowMainMenu;
        public ICommand ShowMainMenuCommand {
            get {
                if (cmdShowMainMenu == null) {
                    cmdShowMainMenu = new RelayCommand(ShowMainMenu);
                }
                return cmdShowMainMenu;
            }
        }

        /// <summary>
        /// Returns to the main menu with only a content switch and header, since that view needs no
        /// load message.
        /// </summary>
        public void ShowMainMenu() {
            Messenger.Instance.Send<string>("MainMenuView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderMainMenu");
        }
        #endregion

        #endregion
    }
}
