/*
 * Backs the font settings page. Every bindable setting reads and writes straight through one
 * UserSettings object, so an edit in the view changes that object, and SaveFontSettingsCommand
 * persists it. The constructor fills the choice lists once: font families, installed voices,
 * speech rates, border widths, font sizes and languages. It also registers for the
 * cmdLoadUserSettings message, which reloads the settings and refreshes every binding. The colour
 * commands share one colour dialog and store the picked colour as an HTML string. Saving and going
 * back both end by sending cmdSetCurrentContentByName with UserSettingsView, followed by
 * cmdSetHeaderUserSettings.
 */
using System;
using System.Windows.Input;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Speech.Synthesis;
using System.Linq;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Helper;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;
using System.Windows;
using System.Windows.Data;

namespace PrivaTix.Configuration.ViewModel
{
    [Locator("FontSettingsView")]
    public class FontSettingsViewModel : ViewModelBase
    {
        public FontSettingsViewModel()
        {
            // Nothing is loaded here; stored values arrive only when the cmdLoadUserSettings
            // message runs LoadUserSettings.
            mUserSettings = new UserSettings();


            // The field is static, so each new view model replaces the synthesizer that all
            // instances share. Here it is only used to list the installed voices.
            speaker = new SpeechSynthesizer();

            // These lists replace the ones made by the field initializers. mFontSizes is not
            // recreated, and the loop below fills its initializer's list.
            this.mFontFamilyNames = new List<string>();
            this.mVoices = new List<string>();
            this.mRates = new List<string>();
            // One dialog serves all four colour commands. It is limited to solid colours, and its
            // custom-colour part is disabled.
            mcolordialog = new ColorDialog();
            mcolordialog.SolidColorOnly = true;
            mcolordialog.AnyColor = false;
            mcolordialog.AllowFullOpen = false;
            {
                mBorderLineWiths = new List<string>();
                // The names come straight from the enum, so CurrentSelectedLanguage can parse any
                // of them back.
                mLanguages = Enum.GetNames(typeof(Language)).ToList<string>();

                // Speech rates run from -10 through 9, twenty entries, stored as text.
                for (int i = -10; i < 10; i++)
                {
                    mRates.Add(i.ToString());
                }

                // Border widths run from 1 to 11 in steps of one, then from 12 to 46 in steps of
                // two, 29 entries in all.
                for (int i = 1; i < 12; i++)
                {
                    mBorderLineWiths.Add(i.ToString());
                }

                for (int i = 12; i < 48; i += 2)
                {
                    mBorderLineWiths.Add(i.ToString());
                }


                // Lists the System.Drawing font families installed on the machine, by name.
                foreach (FontFamily f in FontFamily.Families)
                {
                    this.mFontFamilyNames.Add(f.Name);
                }

                // Lists the names of all voices installed for speech synthesis.
                foreach (InstalledVoice voice in speaker.GetInstalledVoices())
                {
                    this.mVoices.Add(voice.VoiceInfo.Name);
                }

                // Font sizes run from 8 to 28 inclusive, 21 entries.
                for (int i = 8; i <= 28; i++)
                {
                    this.mFontSizes.Add(i.ToString());
                }
            }



            // Stored settings are loaded only when this message arrives; until then the bindings
            // show a new UserSettings object's values.
            Messenger.Instance.Register(this, "cmdLoadUserSettings", () => LoadUserSettings());
            
        }

        #region Fields

        private UserSettings mUserSettings;

        private List<string> mFontFamilyNames = new List<string>();

        private RelayCommand cmdChoosePath;

        private static SpeechSynthesizer speaker;

        private List<string> mVoices = new List<string>();

        private List<string> mRates = new List<string>();

        private List<string> mBorderLineWiths = new List<string>();

        private List<string> mFontSizes = new List<string>();

        private List<string> mLanguages = new List<string>();
        #endregion // Fields

        #region UserSettings Property
     
        /// <summary>
        /// Setting a different object raises only UserSettings. The wrapper properties below then
        /// read the new object but send no change notice of their own.
        /// </summary>
        public UserSettings UserSettings
        {
            get
            {
                return this.mUserSettings;
            }
            set
            {
                if (this.mUserSettings != value)
                {
                    this.mUserSettings = value;
                    this.RaisePropertyChanged("UserSettings");
                }
            }
        }
        #endregion // UserSettings Property

        #region ChoosePath
        /// <summary>
        /// Each wrapper below reads and writes the matching UserSettings member and raises a change
        /// notice only when the value actually changes.
        /// </summary>
        public bool UseWindowsFontSize
        {
            get { return this.mUserSettings.UseWindowsFontSize; }
            set
            {
                if (this.mUserSettings.UseWindowsFontSize != value)
                {
                    this.mUserSettings.UseWindowsFontSize = value;
                    RaisePropertyChanged("UseWindowsFontSize");
                }
            }
        }

        public bool UseTextToSpeech
        {
            get { return this.mUserSettings.UseTextToSpeech; }
            set
            {
                if (this.mUserSettings.UseTextToSpeech != value)
                {
                    this.mUserSettings.UseTextToSpeech = value;
                    RaisePropertyChanged("UseTextToSpeech");
                }
            }
        }

        public bool UseWinBorderSettings
        {
            get { return this.mUserSettings.UseWinBorderSettings; }
            set
            {
                if (this.mUserSettings.UseWinBorderSettings != value)
                {
                    this.mUserSettings.UseWinBorderSettings = value;
                    RaisePropertyChanged("UseWinBorderSettings");
                }
            }
        }

        /// <summary>
        /// UseTTS and UseTextToSpeech are separate UserSettings members, each with its own binding.
        /// </summary>
        public bool UseTTS
        {
            get { return this.mUserSettings.UseTTS; }
            set
            {
                if (this.mUserSettings.UseTTS != value)
                {
                    this.mUserSettings.UseTTS = value;
                    RaisePropertyChanged("UseTTS");
                }
            }
        }

        public bool FileSave
        {
            get { return this.mUserSettings.FileSave; }
            set
            {
                if (this.mUserSettings.FileSave != value)
                {
                    this.mUserSettings.FileSave = value;
                    RaisePropertyChanged("FileSave");
                }
            }
        }

        public bool HtmlEditor
        {
            get { return this.mUserSettings.HtmlEditor; }
            set
            {
                if (this.mUserSettings.HtmlEditor != value)
                {
                    this.mUserSettings.HtmlEditor = value;
                    RaisePropertyChanged("HtmlEditor");
                }
            }

        }

        /// <summary>
        /// The setting stores the enum value, while the view works with its name.
        /// </summary>
        public string CurrentSelectedLanguage
        {
            get { return this.mUserSettings.Language.ToString(); }
            set
            {
                // Enum.Parse throws for a null or unknown name. Every entry in Languages is an
                // enum name, so a pick from that list always parses.
                if ((Language)Enum.Parse(typeof(Language), value) != this.mUserSettings.Language)
                {
                    this.mUserSettings.Language = (Language)Enum.Parse(typeof(Language), value);
                    RaisePropertyChanged("CurrentSelectedLanguage");
                }
            }
        }

        /// <summary>
        /// A new CollectionView over the same list is built on every read, so each reader gets its
        /// own view and current item.
        /// </summary>
        public CollectionView Languages
        {
            get
            {
                return new CollectionView(this.mLanguages);
            }
        }

        /// <summary>
        /// Stored as the chosen text, such as 12, not as a number.
        /// </summary>
        public string CurrenctSelectedBorderSize
        {
            get { return this.mUserSettings.BorderSize; }
            set
            {
                if (this.mUserSettings.BorderSize != value)
                {
                    this.mUserSettings.BorderSize = value;
                    RaisePropertyChanged("CurrenctSelectedBorderSize");
                }
            }
        }

        public string CurrentSelectedFontSize
        {
            get { return this.mUserSettings.FontSize; }
            set
            {
                if (this.mUserSettings.FontSize != value)
                {
                    this.mUserSettings.FontSize = value;
                    RaisePropertyChanged("CurrentSelectedFontSize");
                }
            }
        }

        /// <summary>
        /// Same pattern as Languages: a new view is built on each read.
        /// </summary>
        public CollectionView FontSizes
        {
            get
            {
                return new CollectionView(mFontSizes);
            }
        }

        public CollectionView FontFamilies
        {
            get
            {
                return new CollectionView(mFontFamilyNames);
            }
        }

        public string CurrentSelectedFontFamily
        {
            get { return mUserSettings.FontFamily; }
            set
            {
                if (mUserSettings.FontFamily != value)
                {
                    mUserSettings.FontFamily = value;
                    RaisePropertyChanged("CurrentSelectedFontFamily");
                }
            }
        }

        /// <summary>
        /// Because the dialog is shared, the last confirmed colour stays preselected the next time
        /// any colour command opens it.
        /// </summary>
        private ColorDialog mcolordialog;

        private RelayCommand cmdColorChanged;

        private RelayCommand cmdColorChangedWrite;

        private RelayCommand cmdColorChangedManage;

        private RelayCommand cmdBorderColorChanged;

        /// <summary>
        /// Each command is created on first read and reused afterwards.
        /// </summary>
        public ICommand ColorFromDialogRead
        {
            get
            {
                if (cmdColorChanged == null)
                {
                    cmdColorChanged = new RelayCommand(() => ColorChanged());
                }

                return cmdColorChanged;
            }
        }

        public ICommand BorderColorChanged
        {
            get
            {
                if (cmdBorderColorChanged == null)
                {
                    cmdBorderColorChanged = new RelayCommand(() => BorderColor());
                }

                return cmdBorderColorChanged;
            }
        }

        public ICommand ColorFromDialogWrite
        {
            get
            {
                if (cmdColorChangedWrite == null)
                {
                    cmdColorChangedWrite = new RelayCommand(() => ColorChangedWrite());
                }

                return cmdColorChangedWrite;
            }
        }

        public ICommand ColorFromDialogManage
        {
            get
            {
                if (cmdColorChangedManage == null)
                {
                    cmdColorChangedManage = new RelayCommand(() => ColorChangedManage());
                }

                return cmdColorChangedManage;
            }
        }

        public ICommand ChoosePathCommand
        {
            get
            {
                if (this.cmdChoosePath == null)
                {
                    this.cmdChoosePath = new RelayCommand(() => this.ChoosePath());
                }
                return this.cmdChoosePath;
            }
        }

        /// <summary>
        /// The browser starts at the current path. A cancelled dialog leaves FilePath unchanged,
        /// while OK goes through the FilePath setter so the change notice is raised.
        /// </summary>
        private void ChoosePath()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Beschreibung";
            fbd.SelectedPath = FilePath;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FilePath = fbd.SelectedPath;
            }
        }

        public string FilePath
        {
            get { return this.mUserSettings.FilePath; }
            set
            {
                if (this.mUserSettings.FilePath != value)
                {
                    this.mUserSettings.FilePath = value;
                    this.RaisePropertyChanged("FilePath");
                }
            }
        }

        public CollectionView Rates
        {
            get
            {
                return new CollectionView(this.mRates);
            }
        }

        public CollectionView BorderLineWiths
        {
            get
            {
                return new CollectionView(this.mBorderLineWiths);
            }
        }

        public string CurrentSelectedRate
        {
            get { return this.mUserSettings.Rate; }
            set
            {
                if (this.mUserSettings.Rate != value)
                {
                    this.mUserSettings.Rate = value;
                    RaisePropertyChanged("CurrentSelectedRate");
                }
            }
        }

        public CollectionView Voices
        {
            get
            {
                return new CollectionView(this.mVoices);
            }
        }

        public string CurrentSelectedVoice
        {
            get { return mUserSettings.Voice; }
            set
            {
                if (mUserSettings.Voice != value)
                {
                    mUserSettings.Voice = value;
                    RaisePropertyChanged("CurrentSelectedVoice");
                }
            }
        }

        /// <summary>
        /// speichert die Einstellungen
        /// </summary>
        private RelayCommand cmdSave;

        private RelayCommand cmdBackToUserSettingsMenu;
        public ICommand SaveFontSettingsCommand
        {
            get
            {
                if (cmdSave == null)
                {
                    // Saving happens only through this command; ShowUserSettingsMenuCommand leaves
                    // without saving.
                    cmdSave = new RelayCommand(() => SaveFontSettings());
                }

                return cmdSave;
            }
        }

        /// <summary>
        /// ColorTranslator gives #RRGGBB for a colour without a known name; for example RGB 0, 128,
        /// 255 becomes #0080FF.
        /// </summary>
        private string GetHTMLColor(ColorDialog dlg)
        {
            return ColorTranslator.ToHtml(dlg.Color);
        }

        private void ColorChanged()
        {
            // Only a confirmed dialog stores its colour; cancelling keeps the setting.
            if (mcolordialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            mUserSettings.ColorRead = GetHTMLColor(mcolordialog);
            RaisePropertyChanged("CurrentSelectColorRead");
        }

        /// <summary>
        /// Same flow as ColorChanged, but it stores the border colour.
        /// </summary>
        private void BorderColor()
        {
            if (mcolordialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            mUserSettings.BorderColor = GetHTMLColor(mcolordialog);
            RaisePropertyChanged("CurrentSelectColorManage");
        }

        /// <summary>
        /// Only a confirmed dialog stores the writing colour; the notice then lets bindings on that
        /// name re-read it.
        /// </summary>
        private void ColorChangedWrite()
        {
            if (mcolordialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            mUserSettings.ColorWrite = GetHTMLColor(mcolordialog);
            RaisePropertyChanged("CurrentSelectColorWrite");
        }

        /// <summary>
        /// Same flow as the other colour commands, storing the colour for the manage setting.
        /// </summary>
        private void ColorChangedManage()
        {
            if (mcolordialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            mUserSettings.ColorManage = GetHTMLColor(mcolordialog);
            RaisePropertyChanged("CurrentSelectColorManage");
        }

        /// <summary>
        /// Writes the settings before navigating, so an exception while saving stops the two
        /// messages below from being sent.
        /// </summary>
        private void SaveFontSettings()
        {
            mUserSettings.SaveUserSettings();

            // Zurück zum Menu der UserSettings
            Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
            // Sends UserSettingsView with cmdSetCurrentContentByName, then
            // cmdSetHeaderUserSettings; the same pair is used by every exit from this page.
            Messenger.Instance.Send("cmdSetHeaderUserSettings");            
            
        }
        public ICommand ShowUserSettingsMenuCommand
        {
            get
            {
                if (this.cmdBackToUserSettingsMenu == null)
                {
                    this.cmdBackToUserSettingsMenu = new RelayCommand(() => ShowUserSettingsMenu());
                }

                return this.cmdBackToUserSettingsMenu;
            }
        }

        /// <summary>
        /// When there are changes, the user is asked first. No stays on the page. Yes leaves
        /// without saving, and the edited values stay in mUserSettings, since nothing here reverts
        /// them.
        /// </summary>
        private void ShowUserSettingsMenu()
        {

            if (UserSettings.HasChanges)
            {
                // The dialog's text and title are looked up in the translations by key.
                if (MessageBoxResult.Yes == System.Windows.MessageBox.Show(Translations["PrivaTix.Config.FontSettingsView.DlgChanges.Text"],
                       Translations["PrivaTix.Config.FontSettingsView.DlgChanges.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                {

                    // Zurück zum Menu der UserSettings
                    Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
                    Messenger.Instance.Send("cmdSetHeaderUserSettings");
                }
            }
            else
            {
                // Zurück zum Menu der UserSettings
                Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
                Messenger.Instance.Send("cmdSetHeaderUserSettings");
            }
        }


        private void LoadUserSettings()
        {
            // After loading, the bindings are told that every property changed (an empty name), so
            // the combo boxes and the other controls show the loaded values.
            this.mUserSettings.LoadUserSettings();   
            this.RaisePropertyChanged(string.Empty);
        }


        #endregion
    }
}
