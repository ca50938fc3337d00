namespace PrivaTix.Common.Helper
{
    /// <summary>
    /// The explicit numbers fix the integer each member maps to if the values are stored as
    /// numbers.
    /// </summary>
    public enum EMailAccountType
    {
        IMAP = 0,
        Pop3 = 1,
        /// <summary>
        /// OUT asks for the accounts that send; every account does. No account is of type
        /// OUTEXCHANGE.
        /// </summary>
        OUT = 2,
        OUTEXCHANGE = 3
    }

    public enum EMailAccountSSLModes
    {
        /// <summary>
        /// SSLMode and SSLModeSmtp both use this enum, each chosen separately.
        /// </summary>
        NORMAL = 0,
        SSL = 1,
        STARTTLS = 2
    }

    public enum EMailListViewType
    {
        Received = 0,
        Draft = 1,
        Deleted = 2,
        Sent = 3
    }

    public enum EMailState
    {
        Read = 0,
        Unread = 1,
        Sent = 2,
        Draft = 3,
        Deleted = 4,
        New = 5
    }

    public enum Language
    {
        de = 0,
        en = 1
    }
}
