/*
 * Represents one message for the mail views by wrapping the library's IMail in EMailData. The
 * constructor or SetEMailData copies its subject, sender, body and HTML flag into the properties.
 * Most content setters write mHasChanges directly without a notification; only HasChanges and
 * EMailData raise PropertyChanged. Date reads from EMailData when it is attached and otherwise
 * falls back to a cached value. SetRecipients turns the raw To addresses into address-book
 * contacts, and Validate throws a specific exception for the first missing part.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PrivaTix.Mvvm.Model;

using PrivaTix.Common.Helper;

using Limilabs.Mail.Headers;
using Limilabs.Mail;

namespace PrivaTix.Common.Model
{
    /// <summary>
    /// stellt eine EMail dar
    /// </summary>
    public class EMail : ModelBase
    {
        #region Fields

        private string mUID;
        private EMailAccount mEMailAccount;
        private MailBox mSentFrom;
        private List<Contact> mSentTo;
        private string mSubject;
        private string mContent;
        private List<string> mAttachments;
        private EMailState mState;
        private IMail mRawMailData;
        private EMailListViewType mSourceListView;
        private EMailListViewType mCurrentListView;
        private bool mIsHTML;
        private bool mHasChanges;
        /// <summary>
        /// The last date seen in EMailData or set directly; Date returns it when no EMailData is
        /// attached.
        /// </summary>
        private DateTime? mrecvDate;

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the content setters, UID, both list views and EMailAccount do not mark the mail
        /// as changed.
        /// </summary>
        public string UID
        {
            get { return mUID; }
            set {
                if (value != mUID)
                { 
                    mUID = value;
                }
            }
        }

        public EMailListViewType SourceListView {
            get { return mSourceListView; }
            set {
                if (value != mSourceListView) {
                    mSourceListView = value;
                }
            }
        }

        public EMailListViewType CurrentListView {
            get { return mCurrentListView; }
            set {
                if (value != mCurrentListView) {
                    mCurrentListView = value;
                }
            }
        }


        /// <summary>
        /// This is the only change-tracking setter that raises PropertyChanged. The other setters
        /// write mHasChanges directly, so bindings see the flag change only when it is set through
        /// this property.
        /// </summary>
        public bool HasChanges {
            get { return mHasChanges; }
            set {
                if (value != mHasChanges) {
                    mHasChanges = value;
                    RaisePropertyChanged("HasChanges");
                }
            }
        }

        public IMail EMailData
        {
            get { return mRawMailData; }
            set 
            {
                if (mRawMailData != value) 
                { 
                    mRawMailData = value;
                    RaisePropertyChanged("EMailData");
                }
            }
        }

        public EMailAccount EMailAccount {
            get { return mEMailAccount; }
            set {
                if (value != mEMailAccount) {
                    mEMailAccount = value;
                }
            }
        }

        public MailBox Sender { 
            get { return mSentFrom; } 
            set  {
                if ( value != mSentFrom) {
                    mHasChanges = true;
                    mSentFrom = value; 
                }
            } 
        }

        /// <summary>
        /// The getter creates the list on first use, so it never returns null. Replacing the list
        /// marks the mail as changed; adding to it does not.
        /// </summary>
        public List<Contact> Recipients
        {
            get {
                return mSentTo ?? (mSentTo = new List<Contact>());
            }
            set {
                if (value != mSentTo)
                {
                    mHasChanges = true;
                    mSentTo = value;
                }
            }
        }

        /// <summary>
        /// When EMailData is attached, its date wins and a non-null date is cached, so the last
        /// date seen is still returned after EMailData is cleared. The setter writes both places.
        /// </summary>
        public DateTime? Date 
        {
            get {
                if (EMailData != null) {
                    if (EMailData.Date != null) {
                        mrecvDate = EMailData.Date;
                    }
                    return EMailData.Date;
                } else {
                    return mrecvDate;
                }
            }
            set {
                mrecvDate = value;
                if (EMailData != null) {
                    EMailData.Date = value;
                }
            }
        }

        public string Subject {
            get { return mSubject; }
            set { 
                if (value != mSubject ) {
                    mHasChanges = true;
                    mSubject = value; 
                }
            }
        }

        /// <summary>
        /// Text that contains both &lt;html&gt; and &lt;/html&gt;, in any case, switches IsHTML on;
        /// nothing here switches it back off.
        /// </summary>
        public string Content
        {
            get { return mContent; }
            set 
            {
                if (value != mContent) 
                { 
                    mHasChanges = true;
                    mContent = value;

                    if (mContent != null && mContent.ToUpper().Contains("<HTML>") && mContent.ToUpper().Contains("</HTML>")) {
                        IsHTML = true;
                    }
                }
            }
        }

        public List<string> Attachments {
            get {
                return mAttachments ?? (mAttachments = new List<string>());
            }
            set
            {
                if (value != mAttachments)
                {
                    mHasChanges = true;
                    mAttachments = value;
                }
            }
        }

        public EMailState EMailState {
            get { return mState; }
            set { 
                if (value != mState ) {
                    mHasChanges = true;
                    mState = value; 
                }
            }
        }

        public bool IsHTML {
            get { return mIsHTML; }
            set {
                if (value != mIsHTML) {
                    mHasChanges = true;
                    mIsHTML = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Konstruktor
        /// </summary>
        public EMail() {
            mSentTo = new List<Contact>();
        }

        /// <summary>
        /// Each non-default value assigned through these setters also sets mHasChanges, so a newly
        /// built mail can report HasChanges as true. Content is assigned after IsHTML, so tag
        /// detection can only add to the library's flag.
        /// </summary>
        public EMail(IMail mailData, EMailAccount account, EMailState state)
        {
            UID = mailData.MessageID;
            EMailState = state;
            EMailAccount = account;
            EMailData = mailData;
            Subject = mailData.Subject;
            Sender = mailData.Sender;
            IsHTML = mailData.IsHtml;
            
            if (IsHTML)
            {
                Content = mailData.Html;
            }
            else
            {
                Content = mailData.Text;
            }
            
        }

        /// <summary>
        /// State and account stay as they are; the other fields are copied from data the same way
        /// as in the constructor.
        /// </summary>
        public void SetEMailData(IMail data) {
            // A server UID read from the stored metadata stays.
            UID = UID ?? data.MessageID;
            EMailData = data;
            Subject = data.Subject; 
            Sender = data.Sender; 
            IsHTML = data.IsHtml;

            if (IsHTML) {
                Content = data.Html;
            } else {
                Content = data.Text;
            }
        }

        /// <summary>
        /// Rebuilds Recipients from EMailData.To, reusing address-book contacts where the address
        /// is known. With no address book or no EMailData the list is left empty.
        /// </summary>
        public void SetRecipients(AdressBook addressbook) {
            Recipients.Clear();

            if (addressbook != null && EMailData != null) {
                // A received mail with no To address gets the account's own address as its only
                // recipient.
                if (EMailData.To.Count == 0 && EMailAccount != null && SourceListView == EMailListViewType.Received) {
                    Contact newc = new Contact();
                    newc.EMail = EMailAccount.EMail;
                    Recipients.Add(newc);
                } else {
                    foreach (MailAddress mb in EMailData.To) {
                        int indexStart = mb.ToString().IndexOf("Address='");
                        string emailAdress = mb.ToString().Substring(indexStart + 9);
                        emailAdress = emailAdress.Replace("'", string.Empty);

                        // An unknown address gets a bare Contact holding only the address; it is
                        // not added to the address book.
                        if (addressbook.CheckEMailAdressAlreadyExits(emailAdress)) {
                            Recipients.Add(addressbook.GetContactForEMail(emailAdress));
                        } else {
                            Contact newc = new Contact();
                            newc.EMail = emailAdress;
                            Recipients.Add(newc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports problems by throwing instead of returning false. The checks run in order:
        /// account, recipients, subject, then each recipient's address, so only the first failure
        /// is reported. Returns true when nothing throws.
        /// </summary>
        public bool Validate() {
            if (EMailAccount == null) {
                throw new Exceptions.EMailAccountNotValidException();
            }

            if (Recipients == null || Recipients.Count == 0) {
                throw new Exceptions.RecipientsNotValidException();
            }

            if (string.IsNullOrEmpty(Subject)) {
                throw new Exceptions.SubjectNotValidException();
            }

            foreach (Contact contact in Recipients) {
                contact.ValidateEMail();
            }

            return true;
        }
    }
}
