/*
 * Exercises the common model and helpers against real files: the address book, account config and
 * user settings. It also checks contact and account validation field by field, a draft's round
 * trip through MailHelper, and HtmlToText on small samples. Changes are checked through a freshly
 * loaded instance, which proves they reached the file and not only the list in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaTix.Common;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Exceptions;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using Xunit;

namespace PrivaTix.Tests
{
  public class CommonTests
  {
    private static string NewFolder()
    {
      string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(folder);
      return folder;
    }

    /// <summary>
    /// Builds a new book and loads it on each call, so its contents come only from the file.
    /// </summary>
    private static AdressBook OpenAdressBook(string folder)
    {
      var book = new AdressBook { DirectoryPath = folder, FileName = "AdressBook.xml" };
      book.LoadAdressBook();
      return book;
    }

    [Fact]
    public void AdressBookAddsReloadsUpdatesAndDeletes()
    {
      string folder = NewFolder();
      var book = OpenAdressBook(folder);
      var anna = new Contact { FirstName = "Anna", LastName = "Berg", EMail = "anna@example.org" };
      book.AddContact(anna);
      book.AddContact(new Contact { FirstName = "Bernd", LastName = "Lang", EMail = "bernd@example.org" });
      // Repeats Anna's address under other names and expects it to be refused, so a duplicate
      // address is rejected whatever the names.
      Assert.Throws<ContactEmailNotValidException>(() => book.AddContact(new Contact { FirstName = "X", LastName = "Y", EMail = "anna@example.org" }));

      var reloaded = OpenAdressBook(folder);
      // The ordering makes the check independent of the order in which the file stores contacts.
      Assert.Equal(new[] { "anna@example.org", "bernd@example.org" }, reloaded.Contacts.Select(c => c.EMail).OrderBy(e => e));
      Assert.NotEqual(reloaded.Contacts[0].ID, reloaded.Contacts[1].ID);

      // Anna is the object added above. Changing it and calling UpdateContact must reach the file,
      // since the reloaded book shows the new first name.
      anna.FirstName = "Anne";
      book.UpdateContact(anna);
      // Bernd is looked up by address. After the delete, the reloaded book must hold exactly one
      // contact.
      book.DeleteContact(book.GetContactForEMail("bernd@example.org"));

      reloaded = OpenAdressBook(folder);
      Assert.Equal("Anne", reloaded.Contacts.Single().FirstName);

      // A book whose file has not been read yet reads it before it adds.
      new AdressBook { DirectoryPath = folder, FileName = "AdressBook.xml" }.AddContact(new Contact { FirstName = "Carl", LastName = "Kurz", EMail = "carl@example.org" });
      // Anna is still there, so adding to an unread book must keep the stored contacts instead of
      // writing a file with Carl alone.
      Assert.Equal(new[] { "anna@example.org", "carl@example.org" }, OpenAdressBook(folder).Contacts.Select(c => c.EMail).OrderBy(e => e));
    }

    [Fact]
    public void ContactValidateNeedsBothNamesAndAValidAddress()
    {
      // Missing first name, then missing last name, give ContactNotValidException. An address
      // without '@' gives EMailAddressNotValidException instead, and a complete contact gives
      // true.
      Assert.Throws<ContactNotValidException>(() => new Contact { LastName = "Berg", EMail = "anna@example.org" }.Validate());
      Assert.Throws<ContactNotValidException>(() => new Contact { FirstName = "Anna", EMail = "anna@example.org" }.Validate());
      Assert.Throws<EMailAddressNotValidException>(() => new Contact { FirstName = "Anna", LastName = "Berg", EMail = "anna.example.org" }.Validate());
      Assert.True(new Contact { FirstName = "Anna", LastName = "Berg", EMail = "anna@example.org" }.Validate());
    }

    [Fact]
    public void UserSettingsWritesDefaultsSavesAndRefusesAMissingFolder()
    {
      // Works on the real per-user settings file, not a temporary one. Deleting it first makes
      // LoadUserSettings create it, with German and Verdana as defaults.
      string file = Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config");
      File.Delete(file);
      var settings = new UserSettings();
      settings.LoadUserSettings();
      Assert.True(File.Exists(file));
      Assert.Equal(Language.de, settings.Language);
      Assert.Equal("Verdana", settings.FontFamily);

      string folder = NewFolder();
      settings.Language = Language.en;
      settings.FontFamily = "Arial";
      // FilePath is stored in the settings, so a new instance reads back the folder as well as the
      // language and font.
      settings.FilePath = folder;
      settings.SaveUserSettings();
      var reloaded = new UserSettings();
      reloaded.LoadUserSettings();
      Assert.Equal(Language.en, reloaded.Language);
      Assert.Equal("Arial", reloaded.FontFamily);
      Assert.Equal(folder, reloaded.FilePath);

      // Saving with a FilePath whose folder does not exist must throw PathNotValidException.
      reloaded.FilePath = Path.Combine(folder, "missing");
      Assert.Throws<PathNotValidException>(() => reloaded.SaveUserSettings());
    }

    /// <summary>
    /// The user name sets the mail address, login and password ("secret " plus the name). Every
    /// account uses IMAP on port 143 and an outgoing server on port 25.
    /// </summary>
    private static EMailAccount NewAccount(string user)
    {
      return new EMailAccount("Mail", user + "@example.org", "imap.example.org", 143, user, "secret " + user, EMailAccountType.IMAP, EMailAccountSSLModes.NORMAL, EMailAccountSSLModes.NORMAL)
      {
        OutServerName = "smtp.example.org",
        OutPort = 25
      };
    }

    private static EMailAccountConfig OpenAccounts(string folder)
    {
      var config = new EMailAccountConfig { FilePath = folder };
      config.LoadEMailAccountConfig();
      return config;
    }

    [Fact]
    public void EMailAccountConfigStoresThePasswordEncryptedAndUpdatesAndDeletesByID()
    {
      string folder = NewFolder();
      var config = OpenAccounts(folder);
      config.AddEMailAccount(NewAccount("anna"));
      config.AddEMailAccount(NewAccount("bernd"));
      Assert.DoesNotContain("secret anna", File.ReadAllText(Path.Combine(folder, "EMailAccount.config")));

      var reloaded = OpenAccounts(folder);
      var anna = reloaded.EMailAccounts.Single(a => a.UserName == "anna");
      Assert.Equal("secret anna", anna.Password);
      Assert.Equal("smtp.example.org", anna.OutServerName);

      // A new object carrying Anna's ID is passed to AddEMailAccount. The final file holds one
      // account with that ID and the new name, so a known ID replaces the stored account instead
      // of adding a second one.
      var changed = NewAccount("anna");
      changed.ID = anna.ID;
      changed.Name = "Changed";
      reloaded.AddEMailAccount(changed);
      reloaded.DeleteEMailAccount(reloaded.EMailAccounts.Single(a => a.UserName == "bernd"));

      var last = OpenAccounts(folder).EMailAccounts.Single();
      Assert.Equal(anna.ID, last.ID);
      Assert.Equal("Changed", last.Name);

      var carl = NewAccount("carl");
      carl.AccountType = EMailAccountType.Pop3;
      var mixed = OpenAccounts(folder);
      mixed.AddEMailAccount(carl);
      Assert.Equal("carl", mixed.GetEMailAccountsOfType(EMailAccountType.Pop3).Single().UserName);
      Assert.Equal("anna", mixed.GetEMailAccountsOfType(EMailAccountType.IMAP).Single().UserName);
      // OUT returns both Anna's IMAP account and Carl's POP3 account, not a third type of its own.
      Assert.Equal(2, mixed.GetEMailAccountsOfType(EMailAccountType.OUT).Count);
    }

    [Fact]
    public void EMailAccountValidateNeedsUserPasswordNameAndAValidAddress()
    {
      var account = NewAccount("anna");
      Assert.True(account.Validate());
      // Each lambda empties one field of a fresh account. Each field alone must make Validate
      // throw.
      foreach (Action<EMailAccount> clear in new Action<EMailAccount>[] { a => a.UserName = "", a => a.Password = "", a => a.Name = "", a => a.EMail = "" })
      {
        var incomplete = NewAccount("anna");
        clear(incomplete);
        Assert.Throws<EMailAccountInformationNullException>(() => incomplete.Validate());
      }
      // With every field filled, an address without '@' throws EMailAddressNotValidException
      // instead.
      account.EMail = "anna.example.org";
      Assert.Throws<EMailAddressNotValidException>(() => account.Validate());
    }

    [Fact]
    public void MailHelperStoresADraftListsItLoadsItAndDeletesIt()
    {
      // A random user name keeps this account's draft listing to the one draft saved here, which
      // the Single call below relies on.
      var account = NewAccount("draft" + Guid.NewGuid().ToString("N"));
      var mail = new EMail { EMailAccount = account, Subject = "Draft subject", Content = "Hello\r\nworld" };
      mail.Recipients.Add(new Contact { EMail = "bernd@example.org" });
      var helper = new MailHelper();
      helper.SaveDraft(mail);
      Assert.Equal(EMailState.Draft, mail.EMailState);

      var descriptor = helper.LoadEMailDescriptorsFromDevice(new List<EMailAccount> { account }, EMailListViewType.Draft).Single();
      Assert.Equal("Draft subject", descriptor.Subject);

      var loaded = helper.LoadEmailFromDevice(descriptor.EMLPath, account);
      Assert.Equal("Draft subject", loaded.Subject);
      Assert.Equal("bernd@example.org", loaded.Recipients.Single().EMail);
      // The CRLF in the content comes back as <br>. StartsWith leaves room for whatever the stored
      // HTML adds after it.
      Assert.StartsWith("Hello<br>world", loaded.Content);
      // mail.Date was never set here, so the test expects SaveDraft to fill it. Up to a second of
      // difference from the loaded date is accepted.
      Assert.True(Math.Abs((loaded.Date.Value - mail.Date.Value).TotalSeconds) < 1);

      helper.DeleteEmail(Path.GetDirectoryName(descriptor.EMLPath), loaded);
      Assert.False(File.Exists(descriptor.EMLPath));
      // Deleting must remove both the .eml and its side file, whose path is the .eml path with
      // MetaInfo appended.
      Assert.False(File.Exists(descriptor.EMLPath + "MetaInfo"));
    }

    [Fact]
    public void HtmlToTextKeepsTheTextAndItsLineBreaks()
    {
      string text = new HtmlToText().Convert("<html><head><style>p {}</style></head><body><p>Hallo &amp; <b>willkommen</b></p>Zeile<br/>zwei</body></html>");
      // Style content is dropped, &amp; is decoded, and the ends of the paragraph and the <br/>
      // become CRLF, with no line break at either end.
      Assert.Equal("Hallo & willkommen\r\nZeile\r\nzwei", text);
      // A paragraph directly after text gives a space, and so do adjacent table cells.
      Assert.Equal("Hallo Welt", new HtmlToText().Convert("Hallo<p>Welt</p>"));
      Assert.Equal("Name Wert", new HtmlToText().Convert("<td>Name</td><td>Wert</td>"));
    }
  }
}
