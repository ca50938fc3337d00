/*
 * Holds the user's font, speech, color, file, border and language preferences as bindable
 * properties and stores them in UserSettings.config, inside the folder returned by
 * UserDataStorageHelper.GetUserSettingsPath. LoadUserSettings first writes a default document if
 * the file is missing. It then copies each leaf element it finds into the matching property.
 * SaveUserSettings builds a fresh document from the properties when no file exists. Otherwise it
 * checks FilePath, reloads the file and overwrites only the leaf elements already present. Almost
 * every setter raises HasChanges, so LoadUserSettings clears that flag as its last step.
 */
using PrivaTix.Common.Helper;
using PrivaTix.Mvvm.Model;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PrivaTix.Common.Configs
{
    /// <summary>
    /// Relies on ModelBase for RaisePropertyChanged. Call LoadUserSettings before binding; until
    /// then the string properties are null and the flags are false.
    /// </summary>
    public class UserSettings : ModelBase
    {
        #region Non Public Properties

        /// <summary>
        ///     Needed for the dialog save on close
        /// </summary>
        private bool mHasChanges;
        /// <summary>
        /// Backing fields for the properties below. Font size, border size and speech rate are kept
        /// as text, not numbers, and are never validated in this class.
        /// </summary>
        private string mFontFamily;
        private string mFontSize;
        private string mVoice;
        private bool mUseTTS;
        private bool mUseWinBorderSettings;
        private bool mUseTextToSpeech;
        private Language mLanguage;
        private bool mUseWindowsFontSize;
        private bool mFileSave;
        private string mFilePath;
        private string mRate;
        private string mColorRead;
        private string mBorderColor;
        private string mBorderSize;
        private string mColorWrite;
        private string mColorManage;
        private bool mHtmlEditor;
        #endregion


        /// <summary>
        /// Every setter below except Language sets this to true. It notifies only when the flag
        /// actually flips, so a run of edits produces a single notification.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return mHasChanges;
            }
            set
            {
                if (mHasChanges != value)
                {
                    mHasChanges = value;
                    RaisePropertyChanged("HasChanges");
                }
            }
        }
        public string FontFamily
        {
            get
            {
                return mFontFamily;
            }
            set
            {
                // Pattern shared by the setters that follow: an equal value is ignored, otherwise
                // it is stored, HasChanges is set and the property's own name is raised. Assigning
                // the current value leaves HasChanges untouched.
                if (mFontFamily != value)
                {
                    mFontFamily = value;
                    HasChanges = true;
                    RaisePropertyChanged("FontFamily");
                }

            }
        }

        public string Rate
        {
            get
            {
                return mRate;
            }
            set
            {
                if (mRate != value)
                {
                    mRate = value;
                    HasChanges = true;
                    RaisePropertyChanged("Rate");
                }
            }
        }
        public string Voice
        {
            get
            {
                return mVoice;
            }
            set
            {
                if (mVoice != value)
                {
                    mVoice = value;
                    HasChanges = true;
                    RaisePropertyChanged("Voice");
                }
            }
        }

        public string ColorRead
        {
            get
            {
                return mColorRead;
            }
            set
            {
                if (mColorRead != value)
                {
                    mColorRead = value;
                    HasChanges = true;
                    RaisePropertyChanged("ColorRead");
                }

            }
        }
        public string BorderColor
        {
            get
            {
                return mBorderColor;
            }
            set
            {
                if (mBorderColor != value)
                {
                    mBorderColor = value;
                    HasChanges = true;
                    RaisePropertyChanged("BorderColor");
                }

            }
        }
        public string BorderSize
        {
            get
            {
                return mBorderSize;
            }
            set
            {
                if (mBorderSize != value)
                {
                    mBorderSize = value;
                    HasChanges = true;
                    RaisePropertyChanged("BorderSize");
                }

            }
        }

        public string ColorWrite
        {
            get
            {
                return mColorWrite;
            }
            set
            {
                if (mColorWrite != value)
                {
                    mColorWrite = value;
                    HasChanges = true;
                    RaisePropertyChanged("ColorWrite");
                }

            }
        }
        public string ColorManage
        {
            get
            {
                return mColorManage;
            }
            set
            {
                if (mColorManage != value)
                {
                    mColorManage = value;
                    HasChanges = true;
                    RaisePropertyChanged("ColorManage");
                }

            }
        }
        public string FontSize
        {
            get
            {
                return mFontSize;
            }
            set
            {
                if (mFontSize != value)
                {
                    mFontSize = value;
                    HasChanges = true;
                    RaisePropertyChanged("FontSize");
                }

            }
        }
        public bool UseWindowsFontSize
        {
            get
            {
                return mUseWindowsFontSize;
            }
            set
            {
                if (mUseWindowsFontSize != value)
                {
                    mUseWindowsFontSize = value;
                    HasChanges = true;
                    RaisePropertyChanged("UseWindowsFontSize");
                }
            }
        }
        public bool UseTextToSpeech
        {
            get
            {
                return mUseTextToSpeech;
            }
            set
            {
                if (mUseTextToSpeech != value)
                {
                    mUseTextToSpeech = value;
                    HasChanges = true;
                    RaisePropertyChanged("UseTextToSpeech");
                }
            }
        }
        public bool UseTTS
        {
            get
            {
                return mUseTTS;
            }
            set
            {
                if (mUseTTS != value)
                {
                    mUseTTS = value;
                    HasChanges = true;
                    RaisePropertyChanged("UseTTS");
                }
            }
        }
        /// <summary>
        /// In the XML this value lives under BorderSettings/UseWindowsBorderSize, a name that
        /// differs from this property.
        /// </summary>
        public bool UseWinBorderSettings
        {
            get
            {
                return mUseWinBorderSettings;
            }
            set
            {
                if (mUseWinBorderSettings != value)
                {
                    mUseWinBorderSettings = value;
                    HasChanges = true;
                    RaisePropertyChanged("UseWinBorderSettings");
                }

            }
        }


        /// <summary>
        /// SaveUserSettings refuses to update an existing config file unless this names an existing
        /// directory.
        /// </summary>
        public string FilePath
        {
            get
            {
                return mFilePath;
            }
            set
            {
                if (mFilePath != value)
                {
                    mFilePath = value;
                    HasChanges = true;
                    RaisePropertyChanged("FilePath");
                }

            }
        }

        public bool FileSave
        {
            get
            {
                return mFileSave;
            }
            set
            {
                if (mFileSave != value)
                {
                    mFileSave = value;
                    HasChanges = true;
                    RaisePropertyChanged("FileSave");
                }
            }
        }

        public bool HtmlEditor
        {
            get
            {
                return false;
            }
            set
            {
                if (mHtmlEditor != value)
                {
                    mHtmlEditor = value;
                    HasChanges = true;
                    RaisePropertyChanged("HtmlEditor");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one neither sets HasChanges nor raises a notification, so
        /// changing only the language leaves HasChanges false.
        /// </summary>
        public Language Language
        {
            get
            {
                return mLanguage;
            }
            set
            {
                if (mLanguage != value)
                {
                    mLanguage = value;
                }
            }
        }

        /// <summary>
        /// Gets the settings from config
        /// </summary>
        public void LoadUserSettings()
        {
            // Both branches below leave this non-null: either the freshly built default document
            // or the one read from disk.
            XDocument config = null;

            // First run: a default document is built and saved, then read back through the same
            // lookups as a loaded file. The properties therefore end up with the defaults.
            if (!File.Exists((Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"))))
            {

                XElement userSettings, fontSettings, colorSettings, speechSettings, fileSettings, wndborderSettings;
                userSettings = new XElement("UserSettings");

                fontSettings = new XElement("FontSettings");
                colorSettings = new XElement("ColorSettings");
                speechSettings = new XElement("SpeechSettings");
                fileSettings = new XElement("FileSettings");
                wndborderSettings = new XElement("BorderSettings");
                fontSettings.Add(new XElement("UseWindowsFontSize", true));
                fontSettings.Add(new XElement("FontFamily", "Verdana"));
                fontSettings.Add(new XElement("FontSize", "14"));
                speechSettings.Add(new XElement("Voice", "Default"));
                speechSettings.Add(new XElement("UseTextToSpeech", false));
                speechSettings.Add(new XElement("UseTTS", false));
                speechSettings.Add(new XElement("Rate", "1"));

                fileSettings.Add(new XElement("FileSave", false));
                fileSettings.Add(new XElement("FilePath", Environment.GetFolderPath(Environment.SpecialFolder.Personal)));
                fileSettings.Add(new XElement("HtmlEditor", false));


                wndborderSettings.Add(new XElement("UseWindowsBorderSize", true));
                wndborderSettings.Add(new XElement("BorderColor", "Black"));
                wndborderSettings.Add(new XElement("BorderSize", "2"));

                colorSettings.Add(new XElement("ColorRead", "Lightgray"));
                colorSettings.Add(new XElement("ColorWrite", "Lightgray"));
                colorSettings.Add(new XElement("ColorManage", "Lightgray"));

                userSettings.Add(fontSettings);
                userSettings.Add(speechSettings);
                userSettings.Add(colorSettings);
                userSettings.Add(fileSettings);
                userSettings.Add(wndborderSettings);
                // The default language is stored by enum name so Enum.Parse further down can read
                // it back.
                userSettings.Add(new XElement("Language", Language.de.ToString()));
                config = new XDocument(new XDeclaration("1.0", "UTF-16", "yes"), new XComment("PrivaTix UserSettings.Config"), userSettings);
                // GetUserSettingsPath has already created the UserConfig folder if it was missing,
                // so the save does not fail on a missing parent.
                config.Save(Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"));
            }
            else
            {
                // A malformed file makes XDocument.Load throw before any property is touched.
                config = XDocument.Load(Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"));
            }

            // Each lookup goes section then leaf. A missing leaf is skipped and its property keeps
            // its current value. A missing section makes the chained Element call throw
            // NullReferenceException.
            XElement wndborderSettingsUseWindowsBorderSize = config.Root.Element("BorderSettings").Element("UseWindowsBorderSize");

            if (wndborderSettingsUseWindowsBorderSize != null)
            {
                // bool.Parse accepts True or False in any letter case, with surrounding
                // whitespace. Any other text throws FormatException, which aborts the rest of the
                // load before HasChanges is cleared.
                UseWinBorderSettings = bool.Parse(wndborderSettingsUseWindowsBorderSize.Value);
            
            }


            XElement wndborderSettingsBorderColor = config.Root.Element("BorderSettings").Element("BorderColor");

            if (wndborderSettingsBorderColor != null)
            {
                // The value is assigned through the property rather than the field, so each
                // differing value raises its notification and marks HasChanges.
                BorderColor = wndborderSettingsBorderColor.Value;


            }

            XElement wndborderSettingsBorderSize = config.Root.Element("BorderSettings").Element("BorderSize");

            if (wndborderSettingsBorderSize != null)
            {
                BorderSize = wndborderSettingsBorderSize.Value;


            }

            XElement fontSettingsUseWindowsFontSize = config.Root.Element("FontSettings").Element("UseWindowsFontSize");

            if (fontSettingsUseWindowsFontSize != null)
            {
                UseWindowsFontSize = bool.Parse(fontSettingsUseWindowsFontSize.Value);
            }

            XElement speechSettingsUseTextToSpeech = config.Root.Element("SpeechSettings").Element("UseTextToSpeech");

            if (speechSettingsUseTextToSpeech != null)
            {
                UseTextToSpeech = bool.Parse(speechSettingsUseTextToSpeech.Value);
            }

            XElement speechSettingsUseTTS = config.Root.Element("SpeechSettings").Element("UseTTS");

            if (speechSettingsUseTTS != null)
            {
                UseTTS = bool.Parse(speechSettingsUseTTS.Value);
            }

            XElement speechSettingsUseRate = config.Root.Element("SpeechSettings").Element("Rate");

            if (speechSettingsUseRate != null)
            {
                // Rate is taken as raw text; no numeric check happens here or in the setter.
                Rate = speechSettingsUseRate.Value;
            }

            XElement FontName = config.Root.Element("FontSettings").Element("FontFamily");

            if (FontName != null)
            {
                FontFamily = FontName.Value;
            }


            XElement VoiceType = config.Root.Element("SpeechSettings").Element("Voice");

            if (VoiceType != null)
            {
                Voice = VoiceType.Value;
            }

            XElement ColorReadMail = config.Root.Element("ColorSettings").Element("ColorRead");

            if (ColorReadMail != null)
            {
                ColorRead = ColorReadMail.Value;
            }

            XElement ColorWriteMail = config.Root.Element("ColorSettings").Element("ColorWrite");

            if (ColorWriteMail != null)
            {
                ColorWrite = ColorWriteMail.Value;
            }

            XElement ColorManageMail = config.Root.Element("ColorSettings").Element("ColorManage");

            if (ColorManageMail != null)
            {
                ColorManage = ColorManageMail.Value;
            }

            XElement sizeFont = config.Root.Element("FontSettings").Element("FontSize");

            if (sizeFont != null)
            {
                FontSize = sizeFont.Value;
            }

            XElement saveToFile = config.Root.Element("FileSettings").Element("FileSave");

            if (saveToFile != null)
            {
                FileSave = bool.Parse(saveToFile.Value);
            }

            XElement htmlUse = config.Root.Element("FileSettings").Element("HtmlEditor");

            if (htmlUse != null)
            {
                HtmlEditor = bool.Parse(htmlUse.Value);
            }


            XElement path = config.Root.Element("FileSettings").Element("FilePath");

            if (path != null)
            {
                FilePath = path.Value;
            }

            XElement language = config.Root.Element("Language");

            if (language != null)
            {
                // Enum.Parse is case-sensitive in this overload and throws ArgumentException for a
                // name not in Language. Numeric text such as "0" is accepted as the underlying
                // value.
                Language = (Language)Enum.Parse(typeof(Language), language.Value);
            }

            // This must come last, because the assignments above may have set the flag. A freshly
            // loaded state counts as unchanged.
            HasChanges = false;
        }

        /// <summary>
        ///     Saves the settings to the config
        /// </summary>
        public void SaveUserSettings()
        {
            XDocument config = null;

            // Missing file: the whole document is written from the current properties, skipping
            // the FilePath directory check used in the other branch.
            if (!File.Exists((Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"))))
            {
                XElement userSettings, fontSettings, colorSettings, speechSettings, fileSettings, wndborderSettings;
                userSettings = new XElement("UserSettings");

                fontSettings = new XElement("FontSettings");
                colorSettings = new XElement("ColorSettings");
                speechSettings = new XElement("SpeechSettings");
                fileSettings = new XElement("FileSettings");
                wndborderSettings = new XElement("BorderSettings");

                // A null string property produces an empty element here, which LoadUserSettings
                // later reads back as an empty string.
                fontSettings.Add(new XElement("UseWindowsFontSize", UseWindowsFontSize));
                fontSettings.Add(new XElement("FontFamily", FontFamily));
                fontSettings.Add(new XElement("FontSize", FontSize));




                wndborderSettings.Add(new XElement("UseWindowsBorderSize", UseWinBorderSettings));
                wndborderSettings.Add(new XElement("BorderColor", BorderColor));
                wndborderSettings.Add(new XElement("BorderSize", BorderSize));

      

                fileSettings.Add(new XElement("FileSave", FileSave));
                fileSettings.Add(new XElement("FilePath", FilePath));
                fileSettings.Add(new XElement("HtmlEditor", HtmlEditor));

             
                // The element order inside this section differs from the default document. Lookups
                // are by name, so the order has no effect on loading.
                speechSettings.Add(new XElement("UseTextToSpeech", UseTextToSpeech));
                speechSettings.Add(new XElement("UseTTS", UseTTS));
                speechSettings.Add(new XElement("Voice", Voice));
                speechSettings.Add(new XElement("Rate", Rate));

                colorSettings.Add(new XElement("ColorRead", ColorRead));
                colorSettings.Add(new XElement("ColorWrite", ColorWrite));
                colorSettings.Add(new XElement("ColorManage", ColorManage));

                userSettings.Add(fontSettings);
                userSettings.Add(speechSettings);
                userSettings.Add(colorSettings);
                userSettings.Add(fileSettings);
                userSettings.Add(wndborderSettings);
                // Written as the enum name, which is the form Enum.Parse expects on load.
                userSettings.Add(new XElement("Language", Language.ToString()));
                config = new XDocument(new XDeclaration("1.0", "UTF-16", "yes"), new XComment("PrivaTix UserSettings.Config"), userSettings);
                config.Save(Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"));
                
            }

            else
            { 
                    // A null or empty FilePath also fails Directory.Exists. The exception is
                    // thrown before the file is read or written, so the file on disk stays as it
                    // was.
                    if (!Directory.Exists(FilePath))
                    {
                       throw new PathNotValidException("Der Pfad ist leider nicht vorhanden. Bitte anderen wählen");
                    }

                    // The current file is reloaded and edited in place, so any elements this class
                    // does not know about survive the save.
                    config = XDocument.Load(Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"));

                    // Only leaf elements already present are updated. A leaf missing from the file
                    // is not added, so that setting is not written. A missing section throws
                    // NullReferenceException.
                    XElement wndborderSettingsUseWindowsBorderSize = config.Root.Element("BorderSettings").Element("UseWindowsBorderSize");

                    if (wndborderSettingsUseWindowsBorderSize != null)
                    {
                        // bool.ToString writes True or False, which bool.Parse reads back on load.
                        wndborderSettingsUseWindowsBorderSize.Value = UseWinBorderSettings.ToString();

                    }


                    XElement wndborderSettingsBorderColor = config.Root.Element("BorderSettings").Element("BorderColor");

                    if (wndborderSettingsBorderColor != null)
                    {
                        // The string settings must be non-null in this branch. Calling ToString on
                        // a null string throws NullReferenceException, and assigning null to
                        // XElement.Value throws ArgumentNullException.
                        wndborderSettingsBorderColor.Value = BorderColor.ToString();


                    }

                    XElement wndborderSettingsBorderSize = config.Root.Element("BorderSettings").Element("BorderSize");

                    if (wndborderSettingsBorderSize != null)
                    {
                        wndborderSettingsBorderSize.Value = BorderSize.ToString();


                    }
                    XElement fontSettingsUseWindowsFontSize = config.Root.Element("FontSettings").Element("UseWindowsFontSize");

                    if (fontSettingsUseWindowsFontSize != null)
                    {
                        fontSettingsUseWindowsFontSize.Value = UseWindowsFontSize.ToString();
                    }

                    XElement speechSettingsUseTextToSpeech = config.Root.Element("SpeechSettings").Element("UseTextToSpeech");

                    if (speechSettingsUseTextToSpeech != null)
                    {
                        speechSettingsUseTextToSpeech.Value = UseTextToSpeech.ToString();
                    }

                    XElement speechSettingsUseTTS = config.Root.Element("SpeechSettings").Element("UseTTS");

                    if (speechSettingsUseTTS != null)
                    {
                        speechSettingsUseTTS.Value = UseTTS.ToString();
                    }
                    XElement speechSettingsUseRate = config.Root.Element("SpeechSettings").Element("Rate");

                    if (speechSettingsUseRate != null)
                    {
                        speechSettingsUseRate.Value = Rate;
                    }

                    XElement FontName = config.Root.Element("FontSettings").Element("FontFamily");

                    if (FontName != null)
                    {
                        FontName.Value = FontFamily;
                    }


                    XElement VoiceType = config.Root.Element("SpeechSettings").Element("Voice");

                    if (VoiceType != null)
                    {
                        VoiceType.Value = Voice;
                    }

                    XElement ColorReadMail = config.Root.Element("ColorSettings").Element("ColorRead");

                    if (ColorReadMail != null)
                    {
                        ColorReadMail.Value = ColorRead.ToString();
                    }

                    XElement ColorWriteMail = config.Root.Element("ColorSettings").Element("ColorWrite");

                    if (ColorWriteMail != null)
                    {
                        ColorWriteMail.Value = ColorWrite.ToString();
                    }

                    XElement ColorManageMail = config.Root.Element("ColorSettings").Element("ColorManage");

                    if (ColorManageMail != null)
                    {
                        ColorManageMail.Value = ColorManage.ToString();
                    }

                    XElement saveToFile = config.Root.Element("FileSettings").Element("FileSave");

                    if (saveToFile != null)
                    {
                        saveToFile.Value = FileSave.ToString();
                    }

                    XElement htmlUse = config.Root.Element("FileSettings").Element("HtmlEditor");

                    if (htmlUse != null)
                    {
                        htmlUse.Value = HtmlEditor.ToString();
                    }

                    XElement path = config.Root.Element("FileSettings").Element("FilePath");

                    if (path != null)
                    {
                        path.Value = FilePath.ToString();
                    }

                    XElement sizeFont = config.Root.Element("FontSettings").Element("FontSize");

                    if (sizeFont != null)
                    {
                        sizeFont.Value = FontSize.ToString();
                    }

                    XElement language = config.Root.Element("Language");

                    if (language != null)
                    {
                        language.Value = Language.ToString();
                    }

                    // The document is written back to the same path it was loaded from, replacing
                    // the previous file.
                    config.Save(Path.Combine(UserDataStorageHelper.GetUserSettingsPath(), "UserSettings.config"));
                }
            }
        }
}
