/*
 * Keeps the mail accounts in a list in memory and mirrors that list to an XML file named
 * EMailAccount.config in the folder given by FilePath, so FilePath has to be set before any load,
 * add or delete. LoadEMailAccountConfig replaces the list from the file, or writes an empty file
 * when there is none. AddEMailAccount and DeleteEMailAccount change the list and then write the
 * change to the file. Saving merges into the file by ID instead of rewriting it, so file and list
 * only stay in step while every change goes through these methods. Passwords are stored encrypted
 * through CryptoHelper with a key text built from the current user name and machine name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;

using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;

namespace PrivaTix.Common.Configs
{
    [Serializable]
    public class EMailAccountConfig
    {
        #region Properties

        /// <summary>
        /// Folder that holds EMailAccount.config. It is null until FilePath is set, and every file
        /// method combines it with the file name.
        /// </summary>
        private string mPath;

        private List<EMailAccount> mEMailAccounts;

        /// <summary>
        /// The setter replaces the list without touching the file; the next save writes whatever
        /// this list holds then.
        /// </summary>
        public List<EMailAccount> EMailAccounts
        {
            get { return mEMailAccounts; }
            set { mEMailAccounts = value; }
        }

        public string FilePath
        {
            get { return mPath; }
            set
            {
                // Creating the folder here lets later loads and saves write the file without a
                // failing path.
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }

                mPath = value;
            }
        }

        #endregion

        /// <summary>
        /// Starting with an empty list lets GetMaxEMailAccountID, AddEMailAccount and
        /// GetEMailAccountsOfType work before any load.
        /// </summary>
        public EMailAccountConfig()
        {
            mEMailAccounts = new List<EMailAccount>();
        }

        /// <summary>
        /// Writes a fresh document holding only the EMailAccounts root, overwriting any file at
        /// that path. It returns the document so a caller can add elements and save it again.
        /// </summary>
        private XDocument CreateNewEMailAccountConfig() {
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "UTF-16", "yes"),
                new XComment("PrivaTix EMailAccount.Config"),
                new XElement("EMailAccounts")
            );


            if (!Directory.Exists(mPath))
            {
                Directory.CreateDirectory(mPath);
            }
            
            doc.Save(Path.Combine(mPath, "EMailAccount.config"));
            return doc;
        }

        /// <summary>
        /// Returns the next free ID, not the current maximum. An empty list gives 1; IDs 1, 2 and 5
        /// give 6. Gaps left by deletions are not reused.
        /// </summary>
        private int GetMaxEMailAccountID()
        {
            if (EMailAccounts.Count == 0)
            {
                return 1;
            }
            else 
            {
                int maxID = (from c in EMailAccounts select (c.ID)).Max();
                return (maxID + 1);
            }
        }

        /// <summary>
        /// Rebuilds EMailAccounts from the file and returns true whether the file was read or newly
        /// created. Exceptions are rethrown: from parsing, from a missing child element (Element
        /// returns null), or from a password that cannot be decrypted.
        /// </summary>
        public bool LoadEMailAccountConfig() {
            try {
                if (File.Exists(Path.Combine(mPath, "EMailAccount.config"))) {
                    XDocument xdoc = XDocument.Load(Path.Combine(mPath, "EMailAccount.config"));

                    var emailaccounts = from account in xdoc.Root.Elements("EMailAccount")
                                       select account;

                    // The list is cleared only after XDocument.Load succeeded, so an unreadable
                    // file leaves the current accounts in place; a failure inside the loop leaves
                    // a partial list.
                    EMailAccounts.Clear();
                    foreach (var account in emailaccounts) {
                        EMailAccount mailaccount = new EMailAccount();
                        // int.Parse throws on malformed text, so one bad account element aborts
                        // the whole load.
                        mailaccount.ID = int.Parse(account.Element("ID").Value);
                        mailaccount.Name = account.Element("Name").Value;
                        mailaccount.EMail = account.Element("EMail").Value;
                        mailaccount.ServerName = account.Element("ServerName").Value;
                        mailaccount.OutServerName = account.Element("OutServerName").Value;
                        mailaccount.Port = int.Parse(account.Element("Port").Value);
                        mailaccount.OutPort = int.Parse(account.Element("OutPort").Value);
                        mailaccount.UserName = account.Element("UserName").Value;
                        // The key text depends on the current user name and machine name, and the
                        // same expression is repeated in both branches of SaveEMailAccountConfig,
                        // so all three copies must stay identical or stored passwords can no
                        // longer be read.
                        mailaccount.Password = CryptoHelper.DecryptString(account.Element("Password").Value, ("PrivaTix" + Environment.UserName + "<KEY_PLACEHOLDER>" + Environment.MachineName).GetHashCode().ToString());

                        // The stored text comes from the enum name written on save; any other
                        // value matches no case and leaves the property at its default.
                        switch (account.Element("AccountType").Value) {
                            case "IMAP":
                                mailaccount.AccountType = EMailAccountType.IMAP;
                                break;
                            case "Pop3":
                                mailaccount.AccountType = EMailAccountType.Pop3;
                                break;
                        }

                        switch (account.Element("SSLMode").Value) {
                            case "NORMAL":
                                mailaccount.SSLMode = EMailAccountSSLModes.NORMAL;
                                break;
                            case "SSL":
                                mailaccount.SSLMode = EMailAccountSSLModes.SSL;
                                break;
                            case "STARTTLS":
                                mailaccount.SSLMode = EMailAccountSSLModes.STARTTLS;
                                break;
                        }

                        // Same mapping as SSLMode, read from the separate SSLModeSmtp element.
                        switch (account.Element("SSLModeSmtp").Value) {
                            case "NORMAL":
                                mailaccount.SSLModeSmtp = EMailAccountSSLModes.NORMAL;
                                break;
                            case "SSL":
                                mailaccount.SSLModeSmtp = EMailAccountSSLModes.SSL;
                                break;
                            case "STARTTLS":
                                mailaccount.SSLModeSmtp = EMailAccountSSLModes.STARTTLS;
                                break;
                        }

                        // bool.Parse ignores case, so it reads both the "True" written by the
                        // update branch and the lowercase text written for new elements.
                        mailaccount.LeaveMailOnServer = bool.Parse(account.Element("LeaveMessageOnServer").Value);

                        // Reset after all properties are assigned, so a loaded account starts out
                        // unchanged.
                        mailaccount.HasChanges = false;
                        EMailAccounts.Add(mailaccount);
                    }

                    return true;
                }
                else
                {
                    // A missing file counts as an empty configuration: an empty file is written
                    // and the list is replaced with a new empty one.
                    CreateNewEMailAccountConfig();   
                    EMailAccounts = new List<EMailAccount>();
                    return true;
                }
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Merges the list into the file by ID: a matching element is overwritten field by field,
        /// and an unknown ID is appended. Elements whose ID is no longer in the list stay in the
        /// file, which is why DeleteEMailAccount removes them itself.
        /// </summary>
        private bool SaveEMailAccountConfig()
        {
            XDocument xdoc = null;
            try
            {
                // A missing file is created first, so the merge below always has a root element to
                // work on.
                if (!File.Exists(mPath + "\\EMailAccount.config"))
                {
                    xdoc = CreateNewEMailAccountConfig();
                }
                else
                {
                    xdoc = XDocument.Load(Path.Combine(mPath, "EMailAccount.config"));
                }

                foreach (EMailAccount account in EMailAccounts)
                {
                    var elements = from a in xdoc.Root.Elements("EMailAccount")
                                   select a;                 

                    // IDs are compared as text, so the element must hold exactly
                    // account.ID.ToString(): "3" matches, "03" does not.
                    if (elements.Any(a => (a.Element("ID").Value == account.ID.ToString())))
                    {
                       var existEMailAccount = from e in elements
                                             where
                                             e.Element("ID").Value.Equals(account.ID.ToString())
                                             select e;

                        // Only reached when Any found a match, so this is not null. If an ID
                        // appears twice in the file, only the first element is updated.
                        XElement xaccount = existEMailAccount.FirstOrDefault();
                       
                        xaccount.Element("Name").Value = account.Name.ToString();
                        xaccount.Element("EMail").Value = account.EMail.ToString() ;
                        xaccount.Element("ServerName").Value = account.ServerName.ToString();
                        xaccount.Element("OutServerName").Value = account.OutServerName.ToString();
                        xaccount.Element("Port").Value = account.Port.ToString();
                        xaccount.Element("OutPort").Value = account.OutPort.ToString();
                        xaccount.Element("UserName").Value = account.UserName.ToString();
                        // Encrypts the plain password held in memory again, with the same key text
                        // that LoadEMailAccountConfig uses.
                        xaccount.Element("Password").Value = CryptoHelper.EncryptString(account.Password, ("PrivaTix" + Environment.UserName + "<KEY_PLACEHOLDER>" + Environment.MachineName).GetHashCode().ToString());
                        xaccount.Element("AccountType").Value = account.AccountType.ToString();
                        xaccount.Element("SSLMode").Value = account.SSLMode.ToString();
                        xaccount.Element("SSLModeSmtp").Value = account.SSLModeSmtp.ToString();
                        xaccount.Element("LeaveMessageOnServer").Value = account.LeaveMailOnServer.ToString();
                    }
                    else
                    {
                        // Uses the same child element names that LoadEMailAccountConfig reads.
                        // Enum values are stored by name, which matches the switch cases on load.
                        XElement accountEle = new XElement("EMailAccount");
                        accountEle.Add(new XElement("ID", account.ID));
                        accountEle.Add(new XElement("Name", account.Name));
                        accountEle.Add(new XElement("EMail", account.EMail));
                        accountEle.Add(new XElement("ServerName", account.ServerName));
                        accountEle.Add(new XElement("OutServerName", account.OutServerName));
                        accountEle.Add(new XElement("Port", account.Port));
                        accountEle.Add(new XElement("OutPort", account.OutPort));
                        accountEle.Add(new XElement("UserName", account.UserName));
                        accountEle.Add(new XElement("Password", CryptoHelper.EncryptString(account.Password, ("PrivaTix" + Environment.UserName + "<KEY_PLACEHOLDER>" + Environment.MachineName).GetHashCode().ToString())));
                        accountEle.Add(new XElement("AccountType", account.AccountType));
                        accountEle.Add(new XElement("SSLMode", account.SSLMode));
                        accountEle.Add(new XElement("SSLModeSmtp", account.SSLModeSmtp));
                        accountEle.Add(new XElement("LeaveMessageOnServer", account.LeaveMailOnServer ));

                        xdoc.Root.Add(accountEle);
                    }
                }

                // Writes the whole document back, including elements left untouched in this pass.
                xdoc.Save(Path.Combine(mPath, "EMailAccount.config"));
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
       
        /// <summary>
        /// Treats the account as new when no listed account has the same server name, port and user
        /// name, or when any listed account has ID -1. A new account gets the next free ID,
        /// replacing the ID the caller set. Otherwise a listed account with the same ID is
        /// replaced. Both paths save; a null account or an unmatched duplicate returns false and
        /// saves nothing.
        /// </summary>
        public bool AddEMailAccount(EMailAccount account) {
            try {
                if ( account != null && (!mEMailAccounts.Any(a => (a.ServerName == account.ServerName && a.Port == account.Port && a.UserName == account.UserName))
                        || mEMailAccounts.Any (a => a.ID == -1))) {
                    account.ID = GetMaxEMailAccountID();
                    mEMailAccounts.Add(account);

                    return SaveEMailAccountConfig();
                }
                
                if (account != null && mEMailAccounts.Any(a => a.ID == account.ID))
                {
                    EMailAccount removeEMailAccount = mEMailAccounts.Where(a => a.ID == account.ID).FirstOrDefault();
                    // Replacing an account moves it to the end of the list instead of keeping its
                    // position.
                    mEMailAccounts.Remove(removeEMailAccount);
                    mEMailAccounts.Add(account);
                    return SaveEMailAccountConfig();
                }
                
               return false;
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Removes the account with the same ID from the list and from the file. Returns true even
        /// when no file exists, and false for null or an ID that is not listed.
        /// </summary>
        public bool DeleteEMailAccount(EMailAccount account)
        {
            try
            {
                if ( account != null &&  mEMailAccounts.Any(a => a.ID == account.ID)) {
                    EMailAccount removeEMailAccount = mEMailAccounts.Where(a => a.ID == account.ID).FirstOrDefault();
                    mEMailAccounts.Remove(removeEMailAccount);

                    // Deletes directly in the file rather than through SaveEMailAccountConfig,
                    // because the merging save never removes elements.
                    if (File.Exists(mPath + "\\EMailAccount.config")) {
                        XDocument xdoc = XDocument.Load(Path.Combine(mPath, "EMailAccount.config"));
                        var deleteElement = xdoc.Root.Elements("EMailAccount").Where(e => e.Element("ID").Value == account.ID.ToString()).FirstOrDefault();
                        deleteElement.Remove();
                        xdoc.Save(Path.Combine(mPath, "EMailAccount.config"));
                    } 

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
     
        /// <summary>
        /// Returns a new list, so a caller can change it without altering EMailAccounts. A null or
        /// empty account list gives an empty list.
        /// </summary>
        public List<EMailAccount> GetEMailAccountsOfType(EMailAccountType type)
        {
            IEnumerable<EMailAccount> accounts = new List<EMailAccount>();

            if (EMailAccounts != null && EMailAccounts.Count > 0)
            {
                // Every account sends, so OUT asks for all of them.
                accounts = from account in EMailAccounts
                           where type == EMailAccountType.OUT || account.AccountType == type
                           select account;
            }

            return accounts.ToList();
        }
    }
}
