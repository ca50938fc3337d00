/*
 * Runs MailHelper against a live mail server whose host, ports and login come from environment
 * variables, with local defaults. Tests send mail to the account's own address, then poll IMAP or
 * POP3 until a mail with the unique subject appears. They check what is kept under the per-user
 * sent and received folders and what remains on the server. ForgetReceived clears the local
 * received copies between steps, so a fetch sees the server's mail again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Limilabs.Client;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using Xunit;

namespace PrivaTix.Tests
{
  /// <summary>
  /// The mail jobs against the local server that tests/mailserver.sh starts; the same settings
  /// point both at it.
  /// </summary>
  public class MailServerTests
  {
    /// <summary>
    /// Only a missing variable falls back; one set to an empty string is used as it is.
    /// </summary>
    private static string Setting(string name, string fallback)
    {
      return Environment.GetEnvironmentVariable(name) ?? fallback;
    }

    private static readonly string Host = Setting("PRIVATIX_MAIL_HOST", "127.0.0.1");
    private static readonly string User = Setting("PRIVATIX_MAIL_USER", "privatix");
    private static readonly string Password = Setting("PRIVATIX_MAIL_PASSWORD", "privatix-test");
    /// <summary>
    /// A non-numeric port setting makes int.Parse throw during type initialization, so every test
    /// in the class fails with TypeInitializationException.
    /// </summary>
    private static readonly int ImapPort = int.Parse(Setting("PRIVATIX_IMAP_PORT", "143"));
    private static readonly int Pop3Port = int.Parse(Setting("PRIVATIX_POP3_PORT", "110"));
    private static readonly int SmtpPort = int.Parse(Setting("PRIVATIX_SMTP_PORT", "25"));
    /// <summary>
    /// The same address is sender and recipient, so every mail sent comes back to this mailbox.
    /// </summary>
    private static readonly string Address = User + "@" + Setting("PRIVATIX_MAIL_DOMAIN", "privatix.test");

    /// <summary>
    /// The incoming port follows the type, IMAP or POP3. Sending always goes through the SMTP port
    /// on the same host.
    /// </summary>
    private static EMailAccount Account(EMailAccountType type, bool leaveMailOnServer)
    {
      return new EMailAccount("Test", Address, Host, type == EMailAccountType.IMAP ? ImapPort : Pop3Port, User, Password, type, EMailAccountSSLModes.NORMAL, EMailAccountSSLModes.NORMAL)
      {
        OutServerName = Host,
        OutPort = SmtpPort,
        LeaveMailOnServer = leaveMailOnServer
      };
    }

    private static string Send(EMailAccount account, params string[] attachments)
    {
      string subject = "Test " + Guid.NewGuid().ToString("N");
      var mail = new EMail { EMailAccount = account, Subject = subject, Content = "<html><body>Hallo</body></html>" };
      mail.Recipients.Add(new Contact { EMail = Address, FirstName = "Anna", LastName = "Muster" });
      mail.Attachments.AddRange(attachments);
      Assert.True(mail.Validate());
      new MailHelper().SendEMail(mail);
      return subject;
    }

    /// <summary>
    /// Fetches until the mail with the subject has been delivered.
    /// </summary>
    private static EMailListDescriptor FetchUntil(Func<List<EMailListDescriptor>> fetch, string subject)
    {
      for (int tries = 0; tries < 60; tries++)
      {
        var found = fetch().FirstOrDefault(d => d.Subject == subject);
        if (found != null)
        {
          return found;
        }
        Thread.Sleep(500);
      }
      throw new TimeoutException("No mail with the subject " + subject);
    }

    private static void ForgetReceived(EMailAccount account)
    {
      // Deletes the received copies of every account of this type, not only this one.
      string folder = Path.Combine(UserDataStorageHelper.GetReceivedEMailPath(), account.AccountType.ToString());
      if (Directory.Exists(folder))
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void ASentMailIsKeptInSentAndFetchedOnceOverImapWithItsAttachment()
    {
      string attachment = Path.Combine(Path.GetTempPath(), "notes.txt");
      File.WriteAllText(attachment, "attached text");
      var account = Account(EMailAccountType.IMAP, true);
      string subject = Send(account, attachment);

      // The sent copy is expected in a folder named from host, SMTP port and user.
      string sentFolder = Path.Combine(UserDataStorageHelper.GetSentEMailPath(), Host + "_" + SmtpPort + "_" + User);
      Assert.Contains(Directory.GetFiles(sentFolder, "*.eml"), f => new MailHelper().LoadEmailFromDevice(f, account).Subject == subject);

      var helper = new MailHelper();
      var descriptor = FetchUntil(() => helper.GetUnseenEMailsFromIMAP(account), subject);
      Assert.Equal(Address, descriptor.Sender.Address);
      // The fetched mail must have its side file next to the .eml.
      Assert.True(File.Exists(descriptor.EMLPath + "MetaInfo"));
      var received = helper.LoadEmailFromDevice(descriptor.EMLPath, account);
      Assert.Equal("notes.txt", received.EMailData.Attachments.Single().FileName);
      Assert.Equal("Anna Muster", received.EMailData.To.Single().GetMailboxes().Single().Name);

      // A second fetch of unseen mail must not return it again.
      Assert.DoesNotContain(helper.GetUnseenEMailsFromIMAP(account), d => d.Subject == subject);

      // The mail read from disk is deleted on the server: POP3 no longer finds it.
      helper.DeleteEmailFromServer(received);
      Assert.DoesNotContain(helper.GetEMailsFromPOP3(Account(EMailAccountType.Pop3, true)), d => d.Subject == subject);

      // A mail that cannot be written to disk stays on the server, even when it is not kept there.
      string unsaved = Send(account);
      // With the local copies gone, a file is put where this account's IMAP folder would be, so
      // writing the fetched mail must fail with an IOException.
      ForgetReceived(account);
      Directory.CreateDirectory(Path.Combine(UserDataStorageHelper.GetReceivedEMailPath(), "IMAP"));
      File.WriteAllText(Path.Combine(UserDataStorageHelper.GetReceivedEMailPath(), "IMAP", Host + "_" + ImapPort + "_" + User), "");
      Assert.ThrowsAny<IOException>(() => FetchUntil(() => helper.GetUnseenEMailsFromIMAP(Account(EMailAccountType.IMAP, false)), unsaved));
      ForgetReceived(account);
      // The POP3 fetch then finds the mail, showing the failed IMAP fetch did not delete it even
      // though that account keeps no mail on the server.
      FetchUntil(() => helper.GetEMailsFromPOP3(Account(EMailAccountType.Pop3, true)), unsaved);
    }

    [Fact]
    public void Pop3LeavesMailOnTheServerOnlyWhenAsked()
    {
      var leave = Account(EMailAccountType.Pop3, true);
      var take = Account(EMailAccountType.Pop3, false);
      var helper = new MailHelper();

      // A Message-ID with a character no file name holds: the list entry still opens the file.
      string subject = "Test " + Guid.NewGuid().ToString("N");
      // Substring(5) drops "Test " and keeps the GUID. The '/' in the Message-ID cannot appear in
      // a file name.
      var message = new MimeMessage { Subject = subject, MessageId = "a/" + subject.Substring(5) + "@privatix.test", Body = new TextPart("plain") { Text = "Hallo" } };
      message.From.Add(MailboxAddress.Parse(Address));
      message.To.Add(MailboxAddress.Parse(Address));
      // Sent straight through MailKit without TLS, because MailHelper would not use this
      // Message-ID.
      using (var smtp = new SmtpClient())
      {
        smtp.Connect(Host, SmtpPort, SecureSocketOptions.None);
        smtp.Authenticate(User, Password);
        smtp.Send(message);
      }
      var fetched = FetchUntil(() => helper.GetEMailsFromPOP3(leave), subject);
      Assert.Equal(subject, helper.LoadEmailFromDevice(fetched.EMLPath, leave).Subject);

      ForgetReceived(take);
      // After the local copies are cleared, the taking account fetches the mail again, since the
      // leaving account kept it on the server.
      Assert.Contains(helper.GetEMailsFromPOP3(take), d => d.Subject == subject);

      ForgetReceived(take);
      // The next fetch must be empty: the taking account removed everything it fetched from the
      // server, not only this mail.
      Assert.Empty(helper.GetEMailsFromPOP3(take));
    }

    [Fact]
    public void CheckingAnAccountLogsInAndTellsWrongPasswordsFromMissingServers()
    {
      var helper = new MailHelper();
      Assert.True(helper.CheckEMailAccount(Account(EMailAccountType.IMAP, true)));
      Assert.True(helper.CheckEMailAccount(Account(EMailAccountType.Pop3, true)));
      // Checks the SMTP login with the same credentials.
      Assert.True(helper.ConnectSmtp(Account(EMailAccountType.IMAP, true)));

      var wrong = Account(EMailAccountType.IMAP, true);
      wrong.Password = "wrong";
      // A wrong password must give a ServerException with exactly this message, for both the
      // incoming and the SMTP login.
      Assert.Equal("Authentication failed", Assert.Throws<ServerException>(() => helper.CheckEMailAccount(wrong)).Message);
      Assert.Equal("Authentication failed", Assert.Throws<ServerException>(() => helper.ConnectSmtp(wrong)).Message);

      // STARTTLS that the server does not offer is refused, not left out.
      var startTls = Account(EMailAccountType.IMAP, true);
      startTls.SSLMode = EMailAccountSSLModes.STARTTLS;
      Assert.Throws<ServerException>(() => helper.CheckEMailAccount(startTls));

      // Port 0 lets the system pick a free port. Stopping the listener leaves nothing listening
      // there, so the check must fail with a ServerException wrapping a SocketException.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var nowhere = Account(EMailAccountType.Pop3, true);
      nowhere.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      Assert.IsType<SocketException>(Assert.Throws<ServerException>(() => helper.CheckEMailAccount(nowhere)).InnerException);
    }
  }
}
