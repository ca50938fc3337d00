/*
 * Moves mail between mail servers and a local folder tree. It fetches messages over IMAP or POP3,
 * sends them over SMTP, and keeps each message as a .eml file next to an XML .emlMetaInfo file,
 * both named by the sanitized MessageID. Fetching, sending and saving a draft all end in
 * SaveEMail, which writes both files. The load methods read them back by pairing the two files
 * that share a base name, giving EMail objects or list descriptors. Received and draft folders are
 * built as a root per list view, then the account type, then server, port and user name joined by
 * underscores; sent mail skips the account-type folder and uses the outgoing server and port.
 * Every server session follows the same order of connect, optional STARTTLS, login, work and
 * close, and every certificate check goes through Validate.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Windows.Forms;
using System.Xml.Linq;
using PrivaTix.Common.Model;
using Limilabs.Client;
using Limilabs.Client.IMAP;
using Limilabs.Client.POP3;
using Limilabs.Client.SMTP;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using NLog;

#endregion

namespace PrivaTix.Common.Helper
{
    /// <summary>
    /// Keeps no mail between calls. Its only instance fields are the lazily created logger and a
    /// STARTTLS flag that each connect overwrites before reading, so successive calls on one
    /// instance do not depend on each other.
    /// </summary>
    public class MailHelper
    {
        #region Fields

        /// <summary>
        /// Backing field for Logger; it stays null until the first log call needs it.
        /// </summary>
        private Logger mLogger = null;

        private Logger Logger
        {
            get
            {
                // Creates the NLog logger for this class on first use and returns the same one on
                // later calls.
                if (this.mLogger == null)
                {
                    this.mLogger = LogManager.GetCurrentClassLogger();
                }

                return this.mLogger;
            }
        }

        /// <summary>
        /// Each STARTTLS branch sets this from the extensions the server advertises and reads it on
        /// the next line; the value left by one call is overwritten before the next call reads it.
        /// </summary>
        private bool supportsStartTLS = false;

        #endregion

        #region Methods

        /// <summary>
        /// Checks for unseen emails using IMAP and downloads them
        /// </summary>
        /// <param name="account">email account with server and login data</param>
        /// <returns>list of email descriptors</returns>
        public List<EMailListDescriptor> GetUnseenEMailsFromIMAP(EMailAccount account)
        {
            // The whole session sits inside the try, so connection, login, download and file
            // errors are all logged with this method's tag before they reach the caller.
            try
            {
                // Collects descriptors only for mails written to disk during this call. Mails
                // whose .eml already exists are left out, so the list can be empty even when
                // unseen mails were found on the server.
                List<EMailListDescriptor> finalOutputList = new List<EMailListDescriptor>();

                // The using block disposes the client even when an exception leaves early and the
                // Close call below is never reached.
                using (Imap imap = new Imap())
                {
                    //Validates server certificates
                    imap.ServerCertificateValidate += Validate;

                    // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                    if(account.SSLMode == EMailAccountSSLModes.NORMAL)
                    {
                        // NORMAL opens a plain connection and never switches to TLS.
                        imap.Connect(account.ServerName, account.Port);
                    }
                    else if(account.SSLMode == EMailAccountSSLModes.STARTTLS)
                    {
                        // STARTTLS starts in plain text and upgrades only if the server advertises
                        // the extension; otherwise the ServerException thrown below is caught,
                        // logged and rethrown by this method.
                        imap.Connect(account.ServerName, account.Port);

                        supportsStartTLS = imap.SupportedExtensions().Contains(ImapExtension.StartTLS);

                        if (supportsStartTLS)
                            imap.StartTLS();
                        else
                            throw new ServerException("STARTTLS is not supported by the server");
                    }
                    else
                    {
                        // Any other mode, SSL included, opens TLS from the first byte of the
                        // connection.
                        imap.ConnectSSL(account.ServerName, account.Port);
                    }

                    imap.UseBestLogin(account.UserName, account.Password);

                    // The search and all UID operations below act on the inbox only; no other
                    // server folder is checked.
                    imap.SelectInbox();

                    // Unseen limits the fetch to messages without the seen flag. The order of this
                    // UID list is also the order in which messages are downloaded and later
                    // matched back to their UIDs.
                    List<long> uidList = imap.Search(Flag.Unseen);
                    List<IMail> EMailDataList = new List<IMail>();

                    foreach (long uid in uidList)
                    {
                        // Downloads the raw message by UID and parses it. All messages are held in
                        // memory before any of them is written.
                        var eml = imap.GetMessageByUID(uid);
                        IMail email = new MailBuilder().CreateFromEml(eml);
                        
                        EMailDataList.Add(email);
                    }

                    // Files are written in a second pass, so when a download fails part way
                    // through, no file from this run exists yet.
                    foreach (IMail email in EMailDataList)
                    {
                        // erstelle lokalen Pfad auf D-Gerät pro Account

                        string emailStoragePath = Path.Combine(Path.Combine(UserDataStorageHelper.GetReceivedEMailPath(), account.AccountType.ToString()),
                                            account.ServerName + "_" + account.Port + "_" + account.UserName);

                        // The folder is the same for every mail of the account, for example
                        // ReceivedRoot\IMAP\srv_993_user1 for server srv, port 993 and user user1;
                        // it is created the first time it is needed.
                        if(!Directory.Exists(emailStoragePath)) {
                            Directory.CreateDirectory(emailStoragePath);
                        }

                        //Wenn messageid / oder \ oder andere im Dateinamen ungültige Zeichen enthält, dann _ verwenden
                        string tempMessageId = ToMessageFileName(email.MessageID);

                        // An existing .eml with this name means a mail with that file name is
                        // already stored, so this mail gets no new file and no descriptor.
                        if ( !File.Exists( Path.Combine(emailStoragePath, tempMessageId + ".eml") ) )
                        {
                            // New mails start as Unread, with both the source view and the current
                            // view set to Received.
                            var e = new EMail(email, account, EMailState.Unread);
                            // The server's UID is kept with the mail, so it can be deleted there later.
                            e.UID = uidList[EMailDataList.IndexOf(email)].ToString();
                            e.SourceListView = EMailListViewType.Received;
                            e.CurrentListView = EMailListViewType.Received;
                            // Writes the .eml and its .emlMetaInfo before the descriptor is built,
                            // so the EMLPath returned to the caller already points at a file.
                            this.SaveEMail(emailStoragePath, e);

                            // add EMail designated for ViewModel to list of downloaded mails
                            EMailListDescriptor descriptor = new EMailListDescriptor();
                            descriptor.CurrentListView = e.CurrentListView;
                            descriptor.SourceListView = e.SourceListView;
                            descriptor.EMailState = e.EMailState;
                            descriptor.EMailAccount = account;
                            // Only the first mailbox of each To address becomes a recipient, and
                            // it holds just the address, without a display name.
                            var liste = new List<Contact>();
                            foreach (MailAddress to in e.EMailData.To)
                            {
                                String address = to.GetMailboxes()[0].Address;
                                Contact recipient = new Contact();
                                recipient.EMail = address;
                                liste.Add(recipient);
                            }
                            descriptor.Recipients = liste;
                            descriptor.Subject = e.Subject;
                            descriptor.Sender = e.Sender;
                            descriptor.Date = e.Date;
                            // Joining with a backslash gives the same path that Path.Combine
                            // produced for the existence check above on Windows.
                            descriptor.EMLPath = emailStoragePath + "\\" + tempMessageId + ".eml";

                            finalOutputList.Add(descriptor);
                        }
                    }

                    // When mail is not to be kept on the server, the messages are deleted there
                    // only after all of them have been written to disk.
                    if (!account.LeaveMailOnServer)
                    {
                        // Deletes every UID the search returned, including those whose file
                        // already existed and therefore got no descriptor in this run.
                        foreach (long uid in uidList)
                        {
                            imap.DeleteMessageByUID(uid);
                        }
                    }

                    imap.Close();
                }

                return finalOutputList;
            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[GetUnseenEMailsFromIMAP] " + e.Message);

                #endregion
                // Rethrows after logging so the caller still sees the server error; the general
                // catch below does the same for every other exception.
                throw e;
            }
            catch (Exception e)
            {
                #region logging

                Logger.Error("[GetUnseenEMailsFromIMAP] " + e.Message);

                #endregion
                throw e;
            }
        }

        /// <summary>
        /// Connects, logs in, selects the inbox and deletes the one message with this UID.
        /// </summary>
        public void DeleteEMailsFromIMAP(EMailAccount account, long uid)
        {
            try
            {

            // Opens a fresh session just for this single deletion, with the same connection steps
            // as the fetch.
            using (Imap imap = new Imap())
            {
                //Validates server certificates
                imap.ServerCertificateValidate += Validate;

                // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                if (account.SSLMode == EMailAccountSSLModes.NORMAL)
                {
                    imap.Connect(account.ServerName, account.Port);
                }
                else if (account.SSLMode == EMailAccountSSLModes.STARTTLS)
                {
                    imap.Connect(account.ServerName, account.Port);

                    supportsStartTLS = imap.SupportedExtensions().Contains(ImapExtension.StartTLS);

                    if (supportsStartTLS)
                        imap.StartTLS();
                    else
                        throw new ServerException("STARTTLS is not supported by the server");
                }
                else
                {
                    imap.ConnectSSL(account.ServerName, account.Port);
                }

                imap.UseBestLogin(account.UserName, account.Password);

                imap.SelectInbox();

                // IMAP UIDs belong to the selected mailbox, so this must be the inbox UID stored
                // by GetUnseenEMailsFromIMAP for the same account.
                imap.DeleteMessageByUID(uid);

                imap.Close();
            }

            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[DeleteEMailsFromIMAP] " + e.Message);

                #endregion
                throw e;
            }
            catch (Exception e)
            {
                #region logging

                Logger.Error("[DeleteEMailsFromIMAP] " + e.Message);

                #endregion
                throw e;
            }
        }

        /// <summary>
        /// Method checks for all emails in mailbox and downloads the ones not already in file system 
        /// </summary> 
        /// <param name="account">email account with server and login data</param>
        /// <returns>list of email descriptors</returns>
        public List<EMailListDescriptor> GetEMailsFromPOP3(EMailAccount account)
        {
            try
            {
                List<EMailListDescriptor> finalOutputList = new List<EMailListDescriptor>();

                // Accounts of any other type get an empty list, and no connection is made.
                if (account.AccountType == EMailAccountType.Pop3)
                {
                    // POP3 Konto

                    using (Pop3 pop3 = new Pop3())
                    {
                        //Validates server certificates
                        pop3.ServerCertificateValidate += Validate;

                        // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                        if(account.SSLMode == EMailAccountSSLModes.NORMAL)
                        {
                            pop3.Connect(account.ServerName, account.Port);
                        }
                        else if(account.SSLMode == EMailAccountSSLModes.STARTTLS)
                        {
                            pop3.Connect(account.ServerName, account.Port);

                            supportsStartTLS = pop3.SupportedExtensions().Contains(Pop3Extension.STLS);

                            if (supportsStartTLS)
                                pop3.STLS();
                            else
                                throw new ServerException("STARTTLS is not supported by the server");
                        }
                        else
                        {
                            pop3.ConnectSSL(account.ServerName, account.Port);
                        }
                            

                        pop3.UseBestLogin(account.UserName, account.Password);

                        // One builder parses every downloaded message.
                        MailBuilder builder = new MailBuilder();
                        List<IMail> mails = new List<IMail>();

                        // GetAll returns UIDs, which are then fetched one by one by UID. When the
                        // mail is not kept on the server, each message is marked for deletion
                        // right after it has been downloaded; the server deletes it when the
                        // session is closed.
                        List<string> uids = pop3.GetAll();
                        foreach (string uid in uids)
                        {
                            IMail email = builder.CreateFromEml(pop3.GetMessageByUID(uid));

                            mails.Add(email);

                            if (!account.LeaveMailOnServer)
                                pop3.DeleteMessageByUID(uid);
                        }

                        // emails in lokalen Speicher schreiben

                        foreach (IMail email in mails)
                        {
                            // erstelle lokalen Pfad auf D-Gerät pro Account

                            string emailStoragePath = Path.Combine(Path.Combine(UserDataStorageHelper.GetReceivedEMailPath(), account.AccountType.ToString()),
                                            account.ServerName + "_" + account.Port + "_" + account.UserName);

                            // Uses the same per-account folder layout as the IMAP fetch, with Pop3
                            // as the type folder, for example ReceivedRoot\Pop3\srv_995_user1.
                            if (!Directory.Exists(emailStoragePath))
                            {
                                Directory.CreateDirectory(emailStoragePath);
                            }

                            //Wenn messageid / oder \ oder andere im Dateinamen ungültige Zeichen enthält, dann _ verwenden
                            string tempMessageId = ToMessageFileName(email.MessageID);

                            // When mail stays on the server, GetAll lists every message on each
                            // call, so messages kept there are downloaded again every time and
                            // dropped here because their file already exists.
                            if (!File.Exists(Path.Combine(emailStoragePath, tempMessageId + ".eml")))
                            {
                                var e = new EMail(email, account, EMailState.Unread);
                                // The mails list was filled in the order of uids, so the position
                                // of a mail gives its server UID.
                                e.UID = uids[mails.IndexOf(email)];
                                e.SourceListView = EMailListViewType.Received;
                                e.CurrentListView = EMailListViewType.Received;
                                this.SaveEMail(emailStoragePath, e);

                                // add EMail designated for ViewModel to list of downloaded mails
                                EMailListDescriptor descriptor = new EMailListDescriptor();
                                descriptor.CurrentListView = e.CurrentListView;
                                descriptor.SourceListView = e.SourceListView;
                                descriptor.EMailState = e.EMailState;
                                descriptor.EMailAccount = account;
                                var liste = new List<Contact>();
                                foreach (MailAddress to in e.EMailData.To)
                                {
                                    String address = to.GetMailboxes()[0].Address;
                                    Contact recipient = new Contact();
                                    recipient.EMail = address;
                                    liste.Add(recipient);
                                }
                                descriptor.Recipients = liste;
                                descriptor.Subject = e.Subject;
                                descriptor.Sender = e.Sender;
                                descriptor.Date = e.Date;
                                descriptor.EMLPath = emailStoragePath + "\\" + tempMessageId + ".eml";

                                finalOutputList.Add(descriptor);
                            }
                        }

                        // Ends the session only after the files are written, so the messages
                        // marked for deletion stay on the server when saving fails.
                        pop3.Close();
                    }
                }
                
                // The list is empty for a non-Pop3 account and when every message was already
                // stored.
                return finalOutputList;
            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[GetEMailsFromPOP3] " + e.Message);

                #endregion
                throw e;
            }
            catch (Exception e)
            {
                #region logging

                Logger.Error("[GetEMailsFromPOP3] " + e.Message);

                #endregion
                throw e;
            }
        }

        /// <summary>
        /// Opens its own session, marks the message with this UID for deletion and closes it; under
        /// POP3 the server carries out marked deletions when the session ends normally.
        /// </summary>
        public void DeleteEMailFromPOP3(EMailAccount account, string uid)
        {
            try
            {
                using (Pop3 pop3 = new Pop3())
                {
                    //Validates server certificates
                    pop3.ServerCertificateValidate += Validate;

                    // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                    if (account.SSLMode == EMailAccountSSLModes.NORMAL)
                    {
                        pop3.Connect(account.ServerName, account.Port);
                    }
                    else if (account.SSLMode == EMailAccountSSLModes.STARTTLS)
                    {
                        pop3.Connect(account.ServerName, account.Port);

                        supportsStartTLS = pop3.SupportedExtensions().Contains(Pop3Extension.STLS);

                        if (supportsStartTLS)
                            pop3.STLS();
                        else
                            throw new ServerException("STARTTLS is not supported by the server");
                    }
                    else
                    {
                        pop3.ConnectSSL(account.ServerName, account.Port);
                    }


                    pop3.UseBestLogin(account.UserName, account.Password);

                    // The UID is the string from GetAll that was stored with the mail when it was
                    // fetched.
                    pop3.DeleteMessageByUID(uid);

                    pop3.Close();
                }
            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[DeleteEMailFromPOP3] " + e.Message);

                #endregion
                throw e;
            }
            catch (Exception e)
            {
                #region logging

                Logger.Error("[DeleteEMailFromPOP3] " + e.Message);

                #endregion
                throw e;
            }
        }

        /// <summary>
        /// Creates an email out of the locally saved EMail wrapper class
        /// </summary>
        /// <param name="eMail">EMail object</param>
        public void SendEMail(EMail eMail)
        {
            try
            {
                // Builds the MIME message before any connection, so a failure while building it
                // happens without contacting the server.
                IMail email = this.CreateEMailData(eMail);

                using (Smtp smtp = new Smtp())
                {
                    //Validates server certificates
                    smtp.ServerCertificateValidate += Validate;

                    // Send and receive each time out after one minute (0 hours, 1 minute, 0
                    // seconds).
                    smtp.SendTimeout = new TimeSpan(0, 1, 0);
                    smtp.ReceiveTimeout = new TimeSpan(0, 1, 0);

                    // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                    if(eMail.EMailAccount.SSLModeSmtp == EMailAccountSSLModes.NORMAL)
                    {
                        // SMTP uses its own mode, SSLModeSmtp, and the outgoing host and port, but
                        // the same user name and password as the incoming side.
                        smtp.Connect(eMail.EMailAccount.OutServerName, eMail.EMailAccount.OutPort);
                    }
                    else if (eMail.EMailAccount.SSLModeSmtp == EMailAccountSSLModes.STARTTLS)
                    {
                        smtp.Connect(eMail.EMailAccount.OutServerName, eMail.EMailAccount.OutPort);

                        supportsStartTLS = smtp.SupportedExtensions().Contains(SmtpExtension.StartTLS);

                        if (supportsStartTLS)
                            smtp.StartTLS();
                        else
                            throw new ServerException("STARTTLS is not supported by the server");
                    }
                    else
                    {
                        smtp.ConnectSSL(eMail.EMailAccount.OutServerName, eMail.EMailAccount.OutPort);
                    }

                    
                    smtp.UseBestLogin(eMail.EMailAccount.UserName, eMail.EMailAccount.Password);

                    smtp.SendMessage(email);

                    // The local state below changes only after SendMessage has returned without an
                    // exception.
                    smtp.Close();

                    // EMail-Status setzen und in Sent Order speichern
                    eMail.EMailState = EMailState.Sent;
                    eMail.CurrentListView = EMailListViewType.Sent;
                    eMail.SourceListView = EMailListViewType.Sent;

                    // Keeps the message that was actually sent, so the saved .eml matches it and
                    // its MessageID names both files.
                    eMail.EMailData = email;

                    // pro Account einen Ordner erstellen

                    string emailStoragePath = UserDataStorageHelper.GetSentEMailPath();

                    // Sent mail is grouped by outgoing server and port, for example
                    // SentRoot\smtp_587_user1, with no account-type folder; the Sent branches of
                    // the load methods look up the same name.
                    string emailStorageAccountPath = Path.Combine(emailStoragePath,
                                            eMail.EMailAccount.OutServerName + "_" + eMail.EMailAccount.OutPort + "_" + eMail.EMailAccount.UserName);

                    if (!Directory.Exists(emailStorageAccountPath))
                    {
                        Directory.CreateDirectory(emailStorageAccountPath);
                    }

                    // If saving fails here, the error is logged and rethrown even though the mail
                    // has already been sent.
                    this.SaveEMail(emailStorageAccountPath, eMail);
                }
            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[SendEMail] " + e.Message);

                #endregion
                throw e;
            }
            catch (Exception e)
            {
                #region logging

                Logger.Error("[SendEMail] " + e.Message);

                #endregion
                throw e;
            }
        }

        public bool CheckEMailAccount(EMailAccount account)
        {
            try
            {
                // Tests incoming login only. It returns true after a successful login and close,
                // returns false for an account type that is neither IMAP nor Pop3, and rethrows
                // any connection or login error.
                if (account.AccountType == EMailAccountType.IMAP)
                {
                    using (Imap imap = new Imap())
                    {
                        //Validates server certificates
                        imap.ServerCertificateValidate += Validate;

                        // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                        if(account.Port == 0 && account.SSLMode == EMailAccountSSLModes.SSL)
                        {
                            // A port of 0 means unset, and the default is written back into the
                            // caller's account object. IMAP uses 993 for SSL and 143 for plain and
                            // STARTTLS; any port other than 0 is used as given.
                            account.Port = 993;
                        }
                        else if (account.Port == 0 && account.SSLMode == EMailAccountSSLModes.NORMAL)
                        {
                            account.Port = 143;
                        }
                        else if(account.Port == 0 && account.SSLMode == EMailAccountSSLModes.STARTTLS)
                        {
                            account.Port = 143;
                        }

                        if(account.SSLMode == EMailAccountSSLModes.NORMAL)
                        {
                            imap.Connect(account.ServerName, account.Port);
                        }
                        else if(account.SSLMode == EMailAccountSSLModes.STARTTLS)
                        {
                            imap.Connect(account.ServerName, account.Port);

                            supportsStartTLS = imap.SupportedExtensions().Contains(ImapExtension.StartTLS);

                            if (supportsStartTLS)
                                imap.StartTLS();
                            else
                                throw new ServerException("STARTTLS is not supported by the server");
                        }
                        else
                        {
                            imap.ConnectSSL(account.ServerName, account.Port);
                        }

                        // Nothing is read from the mailbox; reaching the next line shows that the
                        // server, TLS mode and credentials work together.
                        imap.UseBestLogin(account.UserName, account.Password);

                        imap.Close();

                        return true;
                    }
                }
                else if (account.AccountType == EMailAccountType.Pop3)
                {
                    using (Pop3 pop3 = new Pop3())
                    {
                        //Validates server certificates
                        pop3.ServerCertificateValidate += Validate;

                        // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                        if (account.Port == 0 && account.SSLMode == EMailAccountSSLModes.SSL)
                        {
                            // POP3 defaults, written back the same way: 995 for SSL and 110 for
                            // plain and STARTTLS.
                            account.Port = 995;
                        }
                        else if(account.Port == 0 && account.SSLMode == EMailAccountSSLModes.NORMAL)
                        {
                            account.Port = 110;
                        }
                        else if (account.Port == 0 && account.SSLMode == EMailAccountSSLModes.STARTTLS)
                        {
                            account.Port = 110;
                        }

                        if(account.SSLMode == EMailAccountSSLModes.NORMAL)
                        {
                            pop3.Connect(account.ServerName, account.Port);
                        }
                        else if (account.SSLMode == EMailAccountSSLModes.STARTTLS)
                        {
                            pop3.Connect(account.ServerName, account.Port);

                            supportsStartTLS = pop3.SupportedExtensions().Contains(Pop3Extension.STLS);

                            if (supportsStartTLS)
                                pop3.STLS();
                            else
                                throw new ServerException("STARTTLS is not supported by the server");
                        }
                        else
                        {
                            pop3.ConnectSSL(account.ServerName, account.Port);
                        }
                            

                        pop3.UseBestLogin(account.UserName, account.Password);

                        pop3.Close();

                        return true;
                    }
                }

                // Reached only for an account type with no branch above; no connection is made.
                return false;
            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[CheckEmailAcc] " + e.Message);

                #endregion

                throw e;
            }
            catch (Exception e)
            {
                #region logging

                Logger.Error("[CheckEmailAcc] " + e.Message);

                #endregion
                throw e;
            }
        }

        /// <summary>
        /// Checks the outgoing side of an account by connecting and logging in. It returns true on
        /// success and otherwise rethrows after logging.
        /// </summary>
        public bool ConnectSmtp(EMailAccount account)
        {
            try
            {
                using (Smtp smtp = new Smtp())
                    {
                        //Validates server certificates
                        smtp.ServerCertificateValidate += Validate;
                        
                        // Fills an unset outgoing port, writing it back into the account: 465 for
                        // SSL, 587 for NORMAL and 25 for STARTTLS.
                        if (account.OutPort == 0 && account.SSLModeSmtp == EMailAccountSSLModes.SSL)
                        {
                            account.OutPort = 465;
                        }
                        else if (account.OutPort == 0 && account.SSLModeSmtp == EMailAccountSSLModes.NORMAL)
                        {
                            account.OutPort = 587;
                        }
                        else if (account.OutPort == 0 && account.SSLModeSmtp == EMailAccountSSLModes.STARTTLS)
                        {
                            account.OutPort = 25;
                        }

                        // Evtl. muss STARTTLS verwendet werden, obwohl SSL ausgewählt wurde
                        if(account.SSLModeSmtp == EMailAccountSSLModes.NORMAL)
                        {
                            smtp.Connect(account.OutServerName, account.OutPort);
                        }
                        else if(account.SSLModeSmtp == EMailAccountSSLModes.STARTTLS)
                        {
                            smtp.Connect(account.OutServerName, account.OutPort);

                            supportsStartTLS = smtp.SupportedExtensions().Contains(SmtpExtension.StartTLS);

                            if (supportsStartTLS)
                                smtp.StartTLS();
                            else
                                throw new ServerException("STARTTLS is not supported by the server");
                        }
                        else
                        {
                            smtp.ConnectSSL(account.OutServerName, account.OutPort);
                        }
                            

                        // Only the login is tested; no message is sent.
                        smtp.UseBestLogin(account.UserName, account.Password);

                        smtp.Close();

                        return true;
                    }
            }
            catch (Limilabs.Client.ServerException e)
            {
                #region logging

                Logger.Error("[CheckSmtp] " + e.Message);

                
                #endregion
                throw e;
            }
            catch (Exception e)
            {
                // Only errors other than ServerException show this warning box, which says the
                // account was not saved; server errors are logged and rethrown without it.
                MessageBox.Show("Das Konto wurde nicht gespeichert!", "Achtung", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                #region logging

                Logger.Error("[CheckSmtp] " + e.Message);

                #endregion
                throw e;
            }
        }

        /// <summary>
        /// Decides, for every connection opened in this class, whether the server's certificate is
        /// accepted, by setting IsValid on the event arguments.
        /// </summary>
        private void Validate(object sender, ServerCertificateValidateEventArgs e)
        {
            // The subject is read before any check and is used only in the prompt text.
            var s = e.Certificate.Subject;
            // A certificate with no policy error is accepted without asking.
            if (e.SslPolicyErrors == SslPolicyErrors.None)
            {
                e.IsValid = true;
                return;
            }
            // Masks out name-mismatch and chain errors. A zero result means those two are the only
            // problems, for example a self-signed certificate (chain error) or a host name that
            // differs from the certificate's (name mismatch).
            if ((e.SslPolicyErrors & ~(SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors)) == 0)
            {
                var message = "Es gibt ein Problem mit dem Zertifikat " + s + ". Möchten Sie es trotzdem akzeptieren?";
                // Asks the user on the calling thread; only Yes accepts, while No and Cancel both
                // reject.
                var result = MessageBox.Show(message, "Warnung", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (DialogResult.Yes == result)
                {
                    e.IsValid = true;
                    return;
                }
                e.IsValid = false;
                return;
            }
            // Any other error, such as RemoteCertificateNotAvailable alone or together with the
            // others, rejects without asking.
            e.IsValid = false;
        }

        /// <summary>
        /// Turns a MessageID into a file name of the same length by replacing each character that
        /// is not allowed in file names with an underscore; for example &lt;a/b@host&gt; becomes
        /// _a_b@host_ on Windows. The fetch checks, SaveEMail, SaveEMailMetaInfo and DeleteEmail
        /// all use it, so they agree on file names.
        /// </summary>
        private static string ToMessageFileName(string messageId)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            // A null MessageID throws here, which stops any save or delete that relies on it.
            char[] chars = messageId.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalidChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

        public void SaveDraft(EMail eMail)
        {
            try
            {
                // Marks the mail as a draft in both views and in its state before building, so the
                // metadata written below records Draft.
                eMail.SourceListView = EMailListViewType.Draft;
                eMail.CurrentListView = EMailListViewType.Draft;
                eMail.EMailState = EMailState.Draft;

                // Content becomes the HTML body, so plain line breaks are turned into tags, for
                // example Line1\r\nLine2 becomes Line1<br>Line2; running it again on the result
                // changes nothing, because no \r\n remains.
                eMail.Content = eMail.Content.Replace("\r\n", "<br>");

                // Rebuilds the message from the current fields on every save, so the stored .eml
                // holds the latest edits.
                eMail.EMailData = this.CreateEMailData(eMail);
                // Cleared before the files are written, so the flag is already false if saving
                // below fails.
                eMail.HasChanges = false;

                // Drafts use the incoming server, port and account type for their folder, like
                // received mail, for example DraftRoot\IMAP\srv_993_user1.
                string currentDraftPath = Path.Combine(
                        Path.Combine(UserDataStorageHelper.GetDraftEMailPath(), eMail.EMailAccount.AccountType.ToString()),
                        eMail.EMailAccount.ServerName + "_" + eMail.EMailAccount.Port + "_" + eMail.EMailAccount.UserName);

                if (!Directory.Exists(currentDraftPath))
                {
                    Directory.CreateDirectory(currentDraftPath);
                }

                this.SaveEMail(currentDraftPath, eMail);
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[SaveDraft] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Builds an IMail from the EMail wrapper's recipients, account address, subject, HTML
        /// content and attachment paths; SendEMail and SaveDraft both call it.
        /// </summary>
        private IMail CreateEMailData(EMail eMail)
        {
            try
            {
                MailBuilder builder = new MailBuilder();

                foreach (var recipient in eMail.Recipients)
                {
                    // A display name is set only when both first and last name are present. The
                    // two parts are joined with one space between them.
                    if (string.IsNullOrEmpty(recipient.FirstName) || string.IsNullOrEmpty(recipient.LastName))
                        builder.To.Add(new MailBox(recipient.EMail));
                    else
                        builder.To.Add(new MailBox(recipient.EMail, (recipient.FirstName + " " + recipient.LastName)));
                }

                // From holds the account's address, with the account's Name as display name.
                builder.From.Add(new MailBox(eMail.EMailAccount.EMail, eMail.EMailAccount.Name));

                // A null or empty subject is not passed to the builder.
                if (!string.IsNullOrEmpty(eMail.Subject))
                    builder.Subject = eMail.Subject;

                // Content always goes in as the HTML body.
                builder.Html = eMail.Content;

                // Each attachment entry is a file path that AddAttachment reads; a null or empty
                // list adds nothing.
                if (eMail.Attachments != null)
                {
                    if (eMail.Attachments.Count > 0)
                    {
                        foreach (string attachment in eMail.Attachments)
                        {
                            builder.AddAttachment(attachment);
                        }
                    }
                }

                return builder.Create();
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[CreateEMailData] " + e.Message);

                #endregion

                throw e;
            }
        }


        /// <summary>
        /// Builds list entries for the stored mails of one view without parsing any .eml: for each
        /// account it lists the .eml files in the account's folder and reads only the matching
        /// metadata file.
        /// </summary>
        public List<EMailListDescriptor> LoadEMailDescriptorsFromDevice(List<EMailAccount> accounts, EMailListViewType type)
        {
            try
            {

                string TypeStoragePath = string.Empty;
                // Picks the root folder for the view; a value with no case keeps the empty root,
                // which turns the account folder into a relative path.
                switch (type)
                {
                    case EMailListViewType.Received:
                        TypeStoragePath = UserDataStorageHelper.GetReceivedEMailPath();
                        break;
                    case EMailListViewType.Draft:
                        TypeStoragePath = UserDataStorageHelper.GetDraftEMailPath();
                        break;
                    case EMailListViewType.Deleted:
                        TypeStoragePath = UserDataStorageHelper.GetDeletedEMailPath();
                        break;
                    case EMailListViewType.Sent:
                        TypeStoragePath = UserDataStorageHelper.GetSentEMailPath();
                        break;

                }

                List<EMailListDescriptor> finalOutputList = new List<EMailListDescriptor>();

                // An empty account list returns an empty list.
                if (accounts.Count > 0)
                {
                    foreach (EMailAccount acc in accounts)
                    {
                        // Maps each file name without its extension to the full .eml path, one
                        // dictionary per account.
                        Dictionary<String, String> tempFileLocationEMailDictionary = new Dictionary<String, String>();

                        // Sent mail lives under the outgoing server and port, with no account-type
                        // folder, matching what SendEMail writes.
                        if (type == EMailListViewType.Sent)
                        {
                            // for Sent folder

                            string accountPath = Path.Combine(TypeStoragePath, acc.OutServerName + "_" + acc.OutPort + "_" + acc.UserName);

                            if (Directory.Exists(accountPath))
                            {
                                // get filelocations of eml
                                foreach (string files in Directory.GetFiles(accountPath, "*.eml").ToList().Where(item => item.EndsWith(".eml")))
                                {
                                    // GetFiles with a three-letter extension such as *.eml also
                                    // matches longer extensions like .emlMetaInfo, so the EndsWith
                                    // filter keeps only real .eml files. The key is the name
                                    // without .eml.
                                    tempFileLocationEMailDictionary.Add(Path.GetFileNameWithoutExtension(files), files);
                                }
                            }
                        }
                        else
                        {
                            // for other folders
                            string accServerPath = Path.Combine(TypeStoragePath, acc.AccountType.ToString());

                            // Other views use Root\AccountType\ServerName_Port_UserName, the
                            // layout the fetch and draft methods write.
                            if (Directory.Exists(Path.Combine(accServerPath, acc.ServerName + "_" + acc.Port + "_" + acc.UserName)))
                            {
                                // get filelocations of eml
                                foreach (string files in Directory.GetFiles(Path.Combine(Path.Combine(TypeStoragePath, acc.AccountType.ToString()),
                                    acc.ServerName + "_" + acc.Port + "_" + acc.UserName), "*.eml").ToList().Where(item => item.EndsWith(".eml")))
                                {
                                    tempFileLocationEMailDictionary.Add(Path.GetFileNameWithoutExtension(files), files);
                                }
                            }
                        }

                        //create Descriptor in Memory
                        foreach (String key in tempFileLocationEMailDictionary.Keys)
                        {
                            EMail currentMail = null;


                            try
                            {
                                // The metadata path is the .eml path with MetaInfo appended, so
                                // x.eml becomes x.emlMetaInfo, the name SaveEMailMetaInfo writes.
                                currentMail = this.LoadEMailMetadata(tempFileLocationEMailDictionary[key] + "MetaInfo");
                            }
                            catch (FileNotFoundException)
                            {
                                // A mail whose metadata file is missing is skipped instead of
                                // failing the whole list; any other read error still ends the call
                                // through the outer catch.
                                continue;
                            }


                            EMailListDescriptor currentDescriptor = new EMailListDescriptor();
                            currentDescriptor.CurrentListView = currentMail.CurrentListView;
                            currentDescriptor.SourceListView = currentMail.SourceListView;
                            currentDescriptor.EMailState = currentMail.EMailState;
                            // The descriptor takes the account passed in, not the partial account
                            // that LoadEMailMetadata rebuilds from the file.
                            currentDescriptor.EMailAccount = acc;
                            // Recipients come from the metadata's To list and hold addresses only.
                            currentDescriptor.Recipients = currentMail.Recipients;
                            currentDescriptor.Subject = currentMail.Subject;
                            currentDescriptor.Sender = currentMail.Sender;
                            currentDescriptor.Date = currentMail.Date;
                            currentDescriptor.EMLPath = tempFileLocationEMailDictionary[key];

                            finalOutputList.Add(currentDescriptor);
                        }
                    }
                }


                return finalOutputList;
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[LoadEMailsFromDevice] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Loads one stored mail in full. fileName is the .eml path, the metadata is read from the
        /// same path plus MetaInfo, and the parsed message is attached afterwards. There is no
        /// catch here, so errors reach the caller directly, although LoadEMailMetadata still logs
        /// its own.
        /// </summary>
        public EMail LoadEmailFromDevice(string fileName, EMailAccount account)
        {
            EMail tempEmail = this.LoadEMailMetadata(fileName + "MetaInfo");
            MailBuilder builder = new MailBuilder();
            // Replaces the partial account rebuilt from the metadata with the caller's full
            // account.
            tempEmail.EMailAccount = account;
            tempEmail.SetEMailData(builder.CreateFromEmlFile(fileName));

            return tempEmail;
        }

        /// <summary>
        /// Returns full EMail objects with the parsed .eml, unlike LoadEMailDescriptorsFromDevice.
        /// It pairs files by collecting both .eml and .emlMetaInfo names, and a mail is loaded only
        /// when both files exist.
        /// </summary>
        public List<EMail> LoadEMailsFromDevice(List<EMailAccount> accounts, EMailListViewType type)
        {
            try
            {

                string TypeStoragePath = string.Empty;
                // The root folder is chosen the same way as in LoadEMailDescriptorsFromDevice.
                switch (type)
                {
                    case EMailListViewType.Received:
                        TypeStoragePath = UserDataStorageHelper.GetReceivedEMailPath();
                        break;
                    case EMailListViewType.Draft:
                        TypeStoragePath = UserDataStorageHelper.GetDraftEMailPath();
                        break;
                    case EMailListViewType.Deleted:
                        TypeStoragePath = UserDataStorageHelper.GetDeletedEMailPath();
                        break;
                    case EMailListViewType.Sent:
                        TypeStoragePath = UserDataStorageHelper.GetSentEMailPath();
                        break;

                }

                List<EMail> finalOutputList = new List<EMail>();

                // One builder parses every .eml file of all accounts.
                MailBuilder emailBuilder = new MailBuilder();

                if (accounts.Count > 0)
                {
                    foreach (EMailAccount account in accounts)
                    {
                        if (type == EMailListViewType.Sent)
                        {
                            // for Sent folder

                            Dictionary<String, String> tempFileLocationEMailDictionary = new Dictionary<String, String>();
                            // Keys are base names: both x.eml and x.emlMetaInfo give the key x,
                            // and that shared key is how the two files are paired.
                            Dictionary<String, String> tempFileLocationMetaInfoDictionary = new Dictionary<String, String>();

                            if (Directory.Exists(Path.Combine(TypeStoragePath, account.OutServerName + "_" + account.OutPort + "_" + account.UserName)))
                            {
                                foreach (string files in Directory.GetFiles(Path.Combine(TypeStoragePath, account.OutServerName + "_" + account.OutPort + "_" + account.UserName), "*.eml").ToList().Where(item => item.EndsWith(".eml")))
                                {
                                    tempFileLocationEMailDictionary.Add(Path.GetFileNameWithoutExtension(files), files);
                                }

                                foreach (string files in Directory.GetFiles(Path.Combine(TypeStoragePath, account.OutServerName + "_" + account.OutPort + "_" + account.UserName), "*.emlMetaInfo").ToList().Where(item => item.EndsWith(".emlMetaInfo")))
                                {
                                    tempFileLocationMetaInfoDictionary.Add(Path.GetFileNameWithoutExtension(files), files);
                                }
                            }

                            //generate mail objekt where both cases apply
                            foreach (String key in tempFileLocationMetaInfoDictionary.Keys)
                            {
                                // A metadata file without its .eml, or an .eml without metadata,
                                // is skipped silently.
                                if (tempFileLocationEMailDictionary.Keys.Contains(key))
                                {
                                    EMail tempEmail = this.LoadEMailMetadata(tempFileLocationMetaInfoDictionary[key]);
                                    tempEmail.EMailAccount = account;
                                    tempEmail.SetEMailData(emailBuilder.CreateFromEmlFile(tempFileLocationEMailDictionary[key]));
                                    finalOutputList.Add(tempEmail);
                                }
                            }
                        }

                        {
                            // for folders per account type
                            
                            Dictionary<String, String> tempFileLocationEMailDictionary = new Dictionary<String, String>();
                            // This block runs for every view, Sent included, and reads the
                            // account-type folder named by the incoming server, port and user
                            // name.
                            Dictionary<String, String> tempFileLocationMetaInfoDictionary = new Dictionary<String, String>();

                            string accServerPath = Path.Combine(TypeStoragePath, account.AccountType.ToString());

                            if (Directory.Exists(Path.Combine(accServerPath, account.ServerName + "_" + account.Port + "_" + account.UserName)))
                            {
                                foreach (string files in Directory.GetFiles(Path.Combine(Path.Combine(TypeStoragePath, account.AccountType.ToString()),
                                    account.ServerName + "_" + account.Port + "_" + account.UserName), "*.eml").ToList().Where(item => item.EndsWith(".eml")))
                                {
                                    tempFileLocationEMailDictionary.Add(Path.GetFileNameWithoutExtension(files), files);
                                }

                                foreach (string files in Directory.GetFiles(Path.Combine(Path.Combine(TypeStoragePath, account.AccountType.ToString()),
                                    account.ServerName + "_" + account.Port + "_" + account.UserName), "*.emlMetaInfo").ToList().Where(item => item.EndsWith(".emlMetaInfo")))
                                {
                                    // Pairs the files of the account-type folder the same way as
                                    // the Sent block above.
                                    tempFileLocationMetaInfoDictionary.Add(Path.GetFileNameWithoutExtension(files), files);
                                }
                            }


                            //generate mail objekt where both cases apply
                            foreach (String key in tempFileLocationMetaInfoDictionary.Keys)
                            {
                                if (tempFileLocationEMailDictionary.Keys.Contains(key))
                                {
                                    EMail tempEmail = this.LoadEMailMetadata(tempFileLocationMetaInfoDictionary[key]);
                                    tempEmail.EMailAccount = account;
                                    tempEmail.SetEMailData(emailBuilder.CreateFromEmlFile(tempFileLocationEMailDictionary[key]));
                                    finalOutputList.Add(tempEmail);
                                }
                            }
                        }
                        
                    }
                }


                return finalOutputList;
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[LoadEMailsFromDevice] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Removes one mail's .eml and .emlMetaInfo from the given folder; a missing folder or file
        /// is not an error. The names come from the mail's current MessageID, so they match only if
        /// it is the MessageID that was in place when SaveEMail wrote them.
        /// </summary>
        public void DeleteEmail(String directory, EMail mail)
        {
            try
            {
                //Wenn messageid / oder \ oder andere im Dateinamen ungültige Zeichen enthält, dann _ verwenden
                string messageId = ToMessageFileName(mail.EMailData.MessageID);

                // Each file is checked on its own, so a missing .eml does not stop the metadata
                // file from being removed.
                if (Directory.Exists(directory))
                {
                    if (File.Exists(Path.Combine(directory, messageId + ".eml")))
                    {
                        File.Delete(Path.Combine(directory, messageId + ".eml"));
                    }

                    if (File.Exists(Path.Combine(directory, messageId + ".emlMetaInfo")))
                    {
                        File.Delete(Path.Combine(directory, messageId + ".emlMetaInfo"));
                    }
                }
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[DeleteEmail] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Removes a stored mail from its server only when the account keeps mail there; with
        /// LeaveMailOnServer false the fetch methods already deleted it, so nothing is done.
        /// </summary>
        public void DeleteEmailFromServer(EMail mail)
        {
            try
            {
                // wenn die Nachrichten auf dem Server bleiben sollen
                if (mail.EMailAccount.LeaveMailOnServer)
                {
                    // POP3
                    if (mail.EMailAccount.AccountType == EMailAccountType.Pop3)
                    {
                        // POP3 takes the stored UID string as it is.
                        this.DeleteEMailFromPOP3(mail.EMailAccount, mail.UID);
                    }

                    // IMAP
                    if (mail.EMailAccount.AccountType == EMailAccountType.IMAP)
                    {
                        long tempUid = 0;
                        
                        // An IMAP UID must parse as a number. A UID that fell back to the
                        // MessageID, such as <abc@host>, does not parse, and the server is not
                        // contacted.
                        if (long.TryParse(mail.UID, out tempUid))
                        {
                            this.DeleteEMailsFromIMAP(mail.EMailAccount, tempUid);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[DeleteEmailFromServer] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Writes the mail's MIME data to &lt;sanitized MessageID&gt;.eml in the folder, creating
        /// the folder when missing, then writes the metadata beside it. EMailData must be set,
        /// since its MessageID names both files.
        /// </summary>
        public void SaveEMail(String directory, EMail mail)
        {
            try
            {
                //Wenn messageid / oder \ oder andere im Dateinamen ungültige Zeichen enthält, dann _ verwenden
                string messageId = ToMessageFileName(mail.EMailData.MessageID);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The .eml is written first, so if the metadata step fails an .eml is left without
                // metadata, and the load methods skip it.
                mail.EMailData.Save(Path.Combine(directory, messageId + ".eml"));
                this.SaveEMailMetaInfo(directory, mail);
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[SaveEMail] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Rebuilds an EMail from the XML written by SaveEMailMetaInfo: UID, views, state, a
        /// partial account, subject, sender, recipients and date. Each value is taken with First(),
        /// so a missing element or attribute throws, is logged and is rethrown.
        /// </summary>
        public EMail LoadEMailMetadata(String filePath)
        {
            try
            {
                // A missing file raises FileNotFoundException, which
                // LoadEMailDescriptorsFromDevice catches to skip that mail.
                XDocument xmlDoc = XDocument.Load(filePath);

                //Union(MetaInfo), In der ersten Zeile hole alle Elemente die bei MetaInfo drunter liegen und ihren Namen gleich EMail ist   

                EMail tempEMail = new EMail();

                // Holds the server's UID of a fetched mail, else the raw, unsanitized MessageID,
                // which is not the file name.
                tempEMail.UID = (from attribute in xmlDoc.Root.Attributes()
                                 where attribute.Name == "UID"
                                 select attribute.Value).First();

                // Views are stored as enum names; the text is compared with each name, and an
                // unknown name leaves SourceListView at its default.
                var tempsourceListView = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                          where element.Name == "SourceListView"
                                          select element.Value).First();

                if (tempsourceListView == EMailListViewType.Draft.ToString())
                {
                    tempEMail.SourceListView = EMailListViewType.Draft;
                }
                else if (tempsourceListView == EMailListViewType.Sent.ToString())
                {
                    tempEMail.SourceListView = EMailListViewType.Sent;
                }
                else if (tempsourceListView == EMailListViewType.Received.ToString())
                {
                    tempEMail.SourceListView = EMailListViewType.Received;
                }
                else if (tempsourceListView == EMailListViewType.Deleted.ToString())
                {
                    tempEMail.SourceListView = EMailListViewType.Deleted;
                }


                // Uses the same name matching for the current view.
                var tempCurrentListView = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                           where element.Name == "CurrentListView"
                                           select element.Value).First();

                if (tempCurrentListView == EMailListViewType.Draft.ToString())
                {
                    tempEMail.CurrentListView = EMailListViewType.Draft;
                }
                else if (tempCurrentListView == EMailListViewType.Sent.ToString())
                {
                    tempEMail.CurrentListView = EMailListViewType.Sent;
                }
                else if (tempCurrentListView == EMailListViewType.Received.ToString())
                {
                    tempEMail.CurrentListView = EMailListViewType.Received;
                }
                else if (tempCurrentListView == EMailListViewType.Deleted.ToString())
                {
                    tempEMail.CurrentListView = EMailListViewType.Deleted;
                }

                // State is matched against five state names; any other text leaves the default
                // state.
                var temState = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                where element.Name == "EMailState"
                                select element.Value).First();

                if (temState == EMailState.Deleted.ToString())
                {
                    tempEMail.EMailState = EMailState.Deleted;
                }
                else if (temState == EMailState.Draft.ToString())
                {
                    tempEMail.EMailState = EMailState.Draft;
                }
                else if (temState == EMailState.Sent.ToString())
                {
                    tempEMail.EMailState = EMailState.Sent;
                }
                else if (temState == EMailState.Read.ToString())
                {
                    tempEMail.EMailState = EMailState.Read;
                }
                else if (temState == EMailState.Unread.ToString())
                {
                    tempEMail.EMailState = EMailState.Unread;
                }

                // Only the server name, port and user name are stored, so the account built here
                // has no password or outgoing settings; LoadEmailFromDevice, LoadEMailsFromDevice
                // and the descriptor builder replace or ignore it.
                var emailAccountTag = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                       where element.Name == "EMailAccount"
                                       select element).First();

                String accServerName = (from attribute in emailAccountTag.Attributes()
                                        where attribute.Name == "ServerName"
                                        select attribute.Value).First();

                String accPort = (from attribute in emailAccountTag.Attributes()
                                  where attribute.Name == "Port"
                                  select attribute.Value).First();

                String accUsername = (from attribute in emailAccountTag.Attributes()
                                      where attribute.Name == "UserName"
                                      select attribute.Value).First();

                // NumberStyles.None allows digits only, so "993" parses while " 993" or "-1"
                // throws.
                tempEMail.EMailAccount = new EMailAccount(accServerName, int.Parse(accPort, NumberStyles.None), accUsername);

                var temSubject = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                  where element.Name == "Subject"
                                  select element.Value).First();

                tempEMail.Subject = temSubject;

                //Recipient Mails sammeln
                String tempSenderMail = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                         where element.Name == "From"
                                         select element.Value).First();

                // The stored From value is a bare address, so the sender has no display name.
                tempEMail.Sender = new MailBox(tempSenderMail);

                String toMail = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                 where element.Name == "To"
                                 select element.Value).First();
                // To is a semicolon-terminated list: a@x;b@y; splits into a@x, b@y and an empty
                // last part, and the empty part is skipped below.
                String[] split = toMail.Split(';');

                foreach (String item in split)
                {
                    if(item != "")
                    {
                        Contact recipient = new Contact();
                        recipient.EMail = item;
                        tempEMail.Recipients.Add(recipient);
                    }
                }

                var tempReceiveDate = (from element in xmlDoc.Root.Elements("MetaInfo").Elements()
                                       where element.Name == "ReceiveDate"
                                       select element.Value).First();
                // ReceiveDate holds DateTime ticks, so new DateTime(ticks) restores the exact
                // instant; the DateTimeKind is not stored and comes back as Unspecified.
                long tempDateAsLong = long.Parse(tempReceiveDate);
                tempEMail.Date = new DateTime(tempDateAsLong);

                return tempEMail;
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[LoadEMailMetadata] " + e.Message);

                #endregion

                throw e;
            }
        }

        /// <summary>
        /// Writes &lt;sanitized MessageID&gt;.emlMetaInfo as XML holding what the list views need
        /// without parsing the .eml; LoadEMailMetadata reads back the same element and attribute
        /// names.
        /// </summary>
        public void SaveEMailMetaInfo(String directory, EMail mail)
        {
            try
            {
                //Wenn messageid / oder \ oder andere im Dateinamen ungültige Zeichen enthält, dann _ verwenden
                string messageId = ToMessageFileName(mail.EMailData.MessageID);

                string fileLocation = Path.Combine(directory, messageId + ".emlMetaInfo");

                // The root element EMail carries the UID attribute and one MetaInfo child that
                // holds every other value.
                XDocument xmlDoc = new XDocument(new XDeclaration("1.0", "UTF-16", "yes"),
                                                      new XElement("EMail"));

                xmlDoc.Root.Add(new XAttribute("UID", mail.UID ?? mail.EMailData.MessageID));

                XElement subElementMetaInfo = new XElement("MetaInfo");    
                // Enums are written by name, the form LoadEMailMetadata compares against.
                subElementMetaInfo.Add(new XElement("EMailState", mail.EMailState));
                subElementMetaInfo.Add(new XElement("SourceListView", mail.SourceListView));
                subElementMetaInfo.Add(new XElement("CurrentListView", mail.CurrentListView));
                subElementMetaInfo.Add(new XElement("Subject", mail.Subject));
                String toFlattened = "";
                // Each To address adds its first mailbox's address followed by one semicolon, and
                // an address already ending in ';' gets no second one; a@x and b@y give a@x;b@y;.
                foreach(MailAddress to in mail.EMailData.To) {
                    String toWithSemicKom = to.GetMailboxes()[0].Address;
                    if(!toWithSemicKom.EndsWith(";")) {
                        toWithSemicKom = toWithSemicKom + ";";
                    }
                    toFlattened = toFlattened + toWithSemicKom;
                }
                
                subElementMetaInfo.Add(new XElement("To", toFlattened));
                // Only the first From mailbox's address is stored.
                subElementMetaInfo.Add(new XElement("From", mail.EMailData.From[0].Address));
                // Date must have a value here, since .Value throws when it is null; storing it as
                // ticks keeps the reload exact.
                subElementMetaInfo.Add(new XElement("ReceiveDate", mail.Date.Value.Ticks));

                XElement subElementEMailAccount = new XElement("EMailAccount");
                // The account is stored by incoming server, port and user name even for sent mail,
                // whose folder is named by the outgoing server and port.
                subElementEMailAccount.Add(new XAttribute("ServerName", mail.EMailAccount.ServerName));
                subElementEMailAccount.Add(new XAttribute("Port", mail.EMailAccount.Port));
                subElementEMailAccount.Add(new XAttribute("UserName", mail.EMailAccount.UserName));
                subElementMetaInfo.Add(subElementEMailAccount);

                xmlDoc.Root.Add(subElementMetaInfo);

                // Saving replaces any existing metadata file with the same name.
                xmlDoc.Save(fileLocation);
            }
            catch (Exception e)
            {

                #region logging

                Logger.Error("[SaveEMailMetaInfo] " + e.Message);

                #endregion

                throw e;
            }
        }

        #endregion
    }
}
