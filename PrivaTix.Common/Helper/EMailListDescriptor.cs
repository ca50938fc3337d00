/*
 * Describes one e-mail entry for a list: its account, sender, recipients, date, subject, state,
 * metadata key and two list-view values. The properties are plain get/set pairs with no change
 * notification. SetEMailData fills the identifying fields from a parsed IMail message, and the
 * caller assigns the rest directly.
 */
using System;
using System.Collections.Generic;
using PrivaTix.Common.Model;
using Limilabs.Mail.Headers;
using PrivaTix.Mvvm.ViewModel;
using Limilabs.Mail;

namespace PrivaTix.Common.Helper
{
    public class EMailListDescriptor : ViewModelBase
    {
        #region Private Fields

        private string mUID;
        private EMailAccount eMailAccount;
        private MailBox sender;
        private List<Contact> recipients;
        private DateTime? date;
        private string subject;
        private EMailState state;
        private string metaInfoKey;
        private EMailListViewType sourceListView;
        private EMailListViewType currentListView;

        public EMailListDescriptor()
        {
            // Recipients starts as an empty list, so callers can add to it without a null check.
            // The setter can still replace it with null.
            this.recipients = new List<Contact>();
        }

        #endregion

        public string EMLPath
        {
            get { return this.emlPath; }
            set { this.emlPath = value; }
        }
        private string emlPath;

        #region Public Properties

        public string UID
        {
            get { return mUID; }
            set { mUID = value; }
        }

        public EMailAccount EMailAccount
        {
            get { return eMailAccount; }
            set { eMailAccount = value; }
        }

        public MailBox Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        public List<Contact> Recipients
        {
            get { return recipients; }
            set { recipients = value; }
        }

        public DateTime? Date
        {
            get { return date; }
            set { date = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public EMailState EMailState
        {
            get { return state; }
            set { state = value; }
        }

        public string MetaInfoKey
        {
            get { return metaInfoKey; }
            set { metaInfoKey = value; }
        }

        /// <summary>
        /// Kept separately from CurrentListView, so the entry can record one list-view value while
        /// showing another.
        /// </summary>
        public EMailListViewType SourceListView
        {
            get { return sourceListView; }
            set { sourceListView = value; }
        }

        public EMailListViewType CurrentListView
        {
            get { return currentListView; }
            set { currentListView = value; }
        }

        #endregion

        /// <summary>
        /// Copies MessageID into UID, together with Subject, Sender and Date. Recipients, account,
        /// state, both list views, MetaInfoKey and EMLPath keep their previous values. A null
        /// argument throws NullReferenceException.
        /// </summary>
        public void SetEMailData(IMail data)
        {
            this.mUID = data.MessageID;
            this.subject = data.Subject;
            this.sender = data.Sender;
            this.date = data.Date;
        }
    }
}
