/*
 * Holds the settings of one mail account (display name, address, incoming and outgoing server,
 * ports, credentials, account type and TLS modes) as a bindable model. Each data setter compares
 * the new value with the stored one. Only when they differ does it store the value, mark the
 * account dirty and raise PropertyChanged with the property's name. The constructors write fields
 * directly, so a new account starts with no pending changes and sends no notifications. Validate
 * checks the required fields and the address format, and it reports failure by throwing.
 */
namespace PrivaTix.Common.Model
{
    using PrivaTix.Mvvm.Model;
    using PrivaTix.Common.Helper;
    using PrivaTix.Common.Exceptions;
    using System.Text.RegularExpressions;

    public class EMailAccount : ModelBase
    {
        #region Fields

        /// <summary>
        /// Starts at -1 in every constructor; its setter neither marks changes nor notifies.
        /// </summary>
        private int mID;
        private string mName;
        private string mEMailAdress;
        private string mServerName;
        /// <summary>
        /// No constructor sets the outgoing server, the outgoing port or mLeaveMailOnServer; they
        /// keep null, 0 and false until their setters run.
        /// </summary>
        private string mOutServerName;
        private int mPort;
        private int mOutPort;
        private string mUserName;
        private string mPassword;
        private EMailAccountType mAccountType;
        private EMailAccountSSLModes mSSLMode;
        /// <summary>
        /// Stored and compared separately from mSSLMode, so the outgoing side can hold a different
        /// mode, for example SSL for incoming and STARTTLS for outgoing.
        /// </summary>
        private EMailAccountSSLModes mSSLModeSmtp;
        private bool mHasChanges;
        private bool mLeaveMailOnServer;

        #endregion

        #region Propertys

        /// <summary>
        /// The data setters write mHasChanges directly instead of going through this property;
        /// outside code can set it back to false.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return mHasChanges;
            }
            set
            {
                // The guard only skips assigning an equal value. It raises no notification either
                // way.
                if (value != mHasChanges)
                {
                    mHasChanges = value;
                }
            }
        }

        public int ID
        {
            get
            {
                return mID;
            }
            set
            {
                mID = value;
            }
        }

        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                // Strings are compared by value, so assigning an equal string raises nothing,
                // while assigning null over a non-null name counts as a change.
                if (value != mName)
                {
                    mName = value;
                    mHasChanges = true;
                    // The string must match the property name exactly, or bound views won't
                    // refresh.
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string EMail
        {
            get
            {
                return mEMailAdress;
            }
            set
            {
                if (value != mEMailAdress)
                {
                    mEMailAdress = value;
                    mHasChanges = true;
                    RaisePropertyChanged("EMail");
                }
            }
        }

        public string ServerName
        {
            get
            {
                return mServerName;
            }
            set
            {
                if (value != mServerName)
                {
                    mServerName = value;
                    mHasChanges = true;
                    RaisePropertyChanged("ServerName");
                }
            }
        }

        public string OutServerName
        {
            get
            {
                return mOutServerName;
            }
            set
            {
                if (value != mOutServerName)
                {
                    mOutServerName = value;
                    mHasChanges = true;
                    RaisePropertyChanged("OutServerName");
                }
            }
        }

        public int Port
        {
            get
            {
                return mPort;
            }
            set
            {
                if (value != mPort)
                {
                    mPort = value;
                    mHasChanges = true;
                    RaisePropertyChanged("Port");
                }
            }
        }

        public int OutPort
        {
            get
            {
                return mOutPort;
            }
            set
            {
                if (value != mOutPort)
                {
                    mOutPort = value;
                    mHasChanges = true;
                    RaisePropertyChanged("OutPort");
                }
            }
        }

        public string UserName
        {
            get
            {
                return mUserName;
            }
            set
            {
                if (value != mUserName)
                {
                    mUserName = value;
                    mHasChanges = true;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        public string Password
        {
            get
            {
                return mPassword;
            }
            set
            {
                if (value != mPassword)
                {
                    mPassword = value;
                    mHasChanges = true;
                    RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// The enum also has OUT and OUTEXCHANGE; nothing here restricts which value is stored.
        /// </summary>
        public EMailAccountType AccountType
        {
            get
            {
                return mAccountType;
            }
            set
            {
                if (value != mAccountType)
                {
                    mAccountType = value;
                    mHasChanges = true;
                    RaisePropertyChanged("AccountType");
                }
            }
        }

        public EMailAccountSSLModes SSLMode
        {
            get
            {
                return mSSLMode;
            }
            set
            {
                if (value !=mSSLMode)
                {
                    mSSLMode = value;
                    mHasChanges = true;
                    RaisePropertyChanged("SSLMode");
                }
            }
        }

        public EMailAccountSSLModes SSLModeSmtp
        {
            get
            {
                return mSSLModeSmtp;
            }
            set
            {
                if (value != mSSLModeSmtp)
                {
                    mSSLModeSmtp = value;
                    mHasChanges = true;
                    RaisePropertyChanged("SSLModeSmtp");
                }
            }
        }

        public bool LeaveMailOnServer
        {
            get
            {
                return mLeaveMailOnServer;
            }
            set
            {
                if (value != mLeaveMailOnServer)
                {
                    mLeaveMailOnServer = value;
                    mHasChanges = true;
                    RaisePropertyChanged("LeaveMailOnServer");
                }
            }
        }       

        #endregion

        #region Konstruktor

        public EMailAccount()            
        {
            // Goes through the ID property, whose setter has no side effects, so this is the same
            // as writing mID.
            ID = -1;
            mHasChanges = false;
        }

        /// <summary>
        /// Sets only server, port and user. Name, address and password stay null, so Validate
        /// throws on this account until they are set.
        /// </summary>
        public EMailAccount(string serverName, 
                            int port, 
                            string userName)            
        {
            ID = -1;
            mServerName = serverName;
            mPort = port;
            mUserName = userName;
            mHasChanges = false;
        }

        /// <summary>
        /// Takes every setting except outgoing server, outgoing port and leave-on-server. The two
        /// SSL parameters share the properties' names, but inside the constructor they refer to the
        /// parameters, so the values go straight into the fields.
        /// </summary>
        public EMailAccount(string name,
                    string eMail,
                    string serverName, 
                    int port,
                    string userName,
                    string password,
                    EMailAccountType accountType,
                    EMailAccountSSLModes SSLMode,
                    EMailAccountSSLModes SSLModeSmtp)            
        {
            ID = -1;
            mName = name;
            mEMailAdress = eMail;
            mServerName = serverName;
            mPort = port;
            mUserName = userName;
            mPassword = password;
            mAccountType = accountType;
            mSSLMode = SSLMode;
            mSSLModeSmtp = SSLModeSmtp;
            // Explicitly false even though the fields were filled, so a newly built account is not
            // reported as changed.
            mHasChanges = false;
        }

        #endregion

        public override string ToString()
        {
            // Null parts concatenate as empty, so an account with no name gives just the address
            // in brackets.
            return mName + "[" + mEMailAdress + "]";
        }

        public bool Validate()
        {
            // The order is user name, password, name, address. The first null or empty field
            // throws, and all four throw the same exception with no message, so the caller can't
            // tell which field was missing.
            if (string.IsNullOrEmpty(UserName))
            {
                throw new EMailAccountInformationNullException();
            }

            if (string.IsNullOrEmpty(Password))
            {
                throw new EMailAccountInformationNullException();
            }

            if (string.IsNullOrEmpty(Name))
            {
                throw new EMailAccountInformationNullException();
            }

            if (string.IsNullOrEmpty(EMail))
            {
                throw new EMailAccountInformationNullException();
            }

            #region RegEx

            string strRegex = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";
            #endregion Regex

            Regex re = new Regex(strRegex);

            // Only the account address is checked; server names, ports and the outgoing settings
            // are not validated here.
            if (!re.IsMatch(this.EMail))
            {
                throw new EMailAddressNotValidException(this.EMail);
            }

            // Validate returns true or throws; it never returns false.
            return true;
        }

    }
}
