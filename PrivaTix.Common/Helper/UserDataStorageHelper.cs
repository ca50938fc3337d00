/*
 * Builds the per-user storage layout under the roaming ApplicationData folder and makes sure each
 * requested folder exists. A private method forms the fixed root. Each public getter appends its
 * own relative path, creates the directory if it is missing and returns the full path, so callers
 * can write to it right away. Every call touches the file system, and no result is cached.
 */
using System;
using System.IO;

namespace PrivaTix.Common.Helper
{
    public static class UserDataStorageHelper
    {
        /// <summary>
        /// Combines ApplicationData with a fixed three-level subpath. This method does not create
        /// the directory. The getters' CreateDirectory calls create every missing parent, the root
        /// included.
        /// </summary>
        private static string GetUserAppDataPath()
        {
            string appDataUserPath = string.Empty;

            appDataUserPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine(@"LORRAZO\PrivaTix", "1.0.0.0"));

            return appDataUserPath;
        }
        public static string GetAdressBookPath()
        {
            string adressBookPath = string.Empty;

            adressBookPath = Path.Combine(GetUserAppDataPath(), @"AdressBook");

            // If the folder appears between this check and CreateDirectory, nothing fails, because
            // CreateDirectory returns normally when the directory already exists.
            if (!Directory.Exists(adressBookPath))
            {
                Directory.CreateDirectory(adressBookPath);

            }
            return adressBookPath;

        }

        public static string GetSymbolsPath()
        {
            string symbolsPath = string.Empty;

            symbolsPath = Path.Combine(GetUserAppDataPath(), @"Symbols");

            if (!Directory.Exists(symbolsPath))
            {
                Directory.CreateDirectory(symbolsPath);
            }
            return symbolsPath;


        }

        /// <summary>
        /// Config\Symbols is a separate folder from the top-level Symbols folder returned above.
        /// </summary>
        public static string GetConfigSymbolsPath()
        {


            string path = string.Empty;

            path = Path.Combine(Path.Combine(GetUserAppDataPath(), @"Config"), "Symbols");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;


        }
        public static string GetTranslationsPath()
        {
            string translationPath = string.Empty;

            translationPath = Path.Combine(GetUserAppDataPath(), "Translations");

            if (!Directory.Exists(translationPath))
            {
                Directory.CreateDirectory(translationPath);
                if (!Directory.Exists(translationPath))
                {

                    Directory.CreateDirectory(translationPath);
                }


            }

            return translationPath;

        }
        public static string GetConfigTranslationsPath()
        {
            string translationPath = string.Empty;

            translationPath = Path.Combine(Path.Combine(GetUserAppDataPath(), "Config"), "Translations");

            if (!Directory.Exists(translationPath))
            {
                Directory.CreateDirectory(translationPath);
                if (!Directory.Exists(translationPath))
                {

                    Directory.CreateDirectory(translationPath);
                }


            }

            return translationPath;

        }
        public static string GetSentEMailPath()
        {

            string path = string.Empty;

            // The subpath contains a backslash, so this layout relies on Windows path separators;
            // the other EMails getters do the same.
            path = Path.Combine(GetUserAppDataPath(), @"EMails\Sent");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetDeletedEMailPath()
        {

            string path = string.Empty;

            path = Path.Combine(GetUserAppDataPath(), @"EMails\Deleted");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetReceivedEMailPath()
        {
            string path = string.Empty;

            path = Path.Combine(GetUserAppDataPath(), @"EMails\Received");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        public static string GetReceivedAudioEMailPath()
        {
            string path = string.Empty;

            // Nested inside Received, so creating it also creates Received and EMails when they
            // are missing.
            path = Path.Combine(GetUserAppDataPath(), @"EMails\Received\Wave");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetSentAudioEMailPath()
        {
            string path = string.Empty;

            path = Path.Combine(GetUserAppDataPath(), @"EMails\Sent\Wave");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }


            return path;
        }

        public static string GetDraftEMailPath()
        {

            string path = string.Empty;

            path = Path.Combine(GetUserAppDataPath(), @"EMails\Drafts");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetAccountConfigPath()
        {
            string accountPath = string.Empty;

            // Accounts sits inside the same UserConfig folder that GetUserSettingsPath returns.
            accountPath = Path.Combine(GetUserAppDataPath(), @"UserConfig\Accounts");

            if (!Directory.Exists(accountPath))
            {
                Directory.CreateDirectory(accountPath);
            }


            return accountPath;
        }

        /// <summary>
        /// UserSettings combines this folder with UserSettings.config for both loading and saving.
        /// </summary>
        public static string GetUserSettingsPath()
        {
            string userSettingsPath = string.Empty;

            userSettingsPath = Path.Combine(GetUserAppDataPath(), @"UserConfig");

            if (!Directory.Exists(userSettingsPath))
            {
                Directory.CreateDirectory(userSettingsPath);
            }
            return userSettingsPath;

        }
        /// <summary>
        /// Returns a temp folder under the app's root, not the system temp directory. Nothing in
        /// this class empties it.
        /// </summary>
        public static string GetTempPath()
        {
            string tempPath = string.Empty;

            tempPath = Path.Combine(GetUserAppDataPath(), @"Temp");

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }


            return tempPath;
        }
    }
}
