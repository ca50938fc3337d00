/*
 * Drives the client's start from the located main window model through menu navigation, checking
 * which detail view model is shown and the translated header after each command.
 */
using System.IO;
using PrivaTix.Common.Helper;
using PrivaTix.Mvvm.Locator;
using PrivaTix.ViewModel;
using Xunit;

namespace PrivaTix.Tests
{
  /// <summary>
  /// The client's start, as App.Main's window joins it, below the window itself.
  /// </summary>
  public class PrivaTixTests
  {
    [Fact]
    public void TheStartReachesTheMenusWithTranslatedHeaders()
    {
      // The first start writes German settings.
      File.Delete(Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"));
      // The main window model is fetched by its locator name.
      var main = (MainWindowModel)ObjectLocator.Current["MainWindow"];
      // Initialising shows the main menu as the current detail.
      main.InitViewModelCommand.Execute(null);
      var mainMenu = Assert.IsType<MainMenuViewModel>(main.CurrentDetailData);

      mainMenu.ShowEMailsMenuCommand.Execute(null);
      Assert.IsType<EMailsMenuViewModel>(main.CurrentDetailData);
      Assert.Equal("E-Mails", main.Header);

      ((EMailsMenuViewModel)main.CurrentDetailData).ShowMainMenuCommand.Execute(null);
      // Going back reuses the same main menu instance instead of creating a new one.
      Assert.Same(mainMenu, main.CurrentDetailData);
      mainMenu.ShowContactMenuCommand.Execute(null);
      var contactsMenu = Assert.IsType<ContactsMenuViewModel>(main.CurrentDetailData);
      // The German header follows from the settings written at this first start.
      Assert.Equal("Adressbuch", main.Header);

      contactsMenu.AddContactCommand.Execute(null);
      Assert.IsType<EditContactViewModel>(main.CurrentDetailData);
      Assert.Equal("Kontakt hinzufügen", main.Header);
    }
  }
}
