/*
 * Constant names for the main window and each configuration view, so code can refer to them by one
 * shared string.
 */
namespace PrivaTix.Configuration.ViewModel
{
    public static class ViewModelNames
    {
        /// <summary>
        /// Each value equals its constant's name without the trailing Name.
        /// </summary>
        public const string MainWindowName = "MainWindow";
        public const string MainMenuViewName = "MainMenuView";
        public const string ManageEMailAccountsViewName = "ManageEMailAccountsView";
        public const string EditEMailAccountViewName = "EditEMailAccountView";
        public const string UserSettingsViewName = "UserSettingsView";
        public const string ManageSymbolsViewName = "ManageSymbolsView";
        public const string ManageTextsViewName = "ManageTextsView";
        public const string FontSettingsViewName = "FontSettingsView";

    }
}
