namespace PrivaTix.Common.Model
{
    using PrivaTix.Common.Configs;
    using PrivaTix.Common.Helper;

    /// <summary>
    /// The user's address book and e-mail accounts, shared by the whole program; each is read from
    /// its folder in the user's data on first use.
    /// </summary>
    public static class UserData
    {
        private static AdressBook mAdressBook;
        private static EMailAccountConfig mEMailAccountConfig;

        public static AdressBook AdressBook
        {
            get
            {
                if (mAdressBook == null)
                {
                    mAdressBook = new AdressBook();
                    mAdressBook.DirectoryPath = UserDataStorageHelper.GetAdressBookPath();
                    mAdressBook.FileName = "AdressBook.xml";
                    mAdressBook.LoadAdressBook();
                }
                return mAdressBook;
            }
        }

        public static EMailAccountConfig EMailAccountConfig
        {
            get
            {
                if (mEMailAccountConfig == null)
                {
                    mEMailAccountConfig = new EMailAccountConfig();
                    mEMailAccountConfig.FilePath = UserDataStorageHelper.GetAccountConfigPath();
                    mEMailAccountConfig.LoadEMailAccountConfig();
                }
                return mEMailAccountConfig;
            }
        }
    }
}
