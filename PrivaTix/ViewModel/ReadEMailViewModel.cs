/*
 * Shows one mail on the reading screen and handles everything that screen can do with it: HTML
 * with inline images, saving attachments, reply, reply-all, forward, printing, reading aloud by
 * speech synthesis, and playing attached .wav files through the Windows MCI string interface.
 * OnLoad must run after EMail is set. It loads the user settings, saves each .wav attachment to
 * the received-audio folder, queues the short paths of those files and builds the shared
 * synthesizer. Playback and speech set four flags that feed the paired started/stopped properties.
 * A one-second dispatcher timer polls the MCI stream and the synthesizer to reset those flags and
 * to move on to the next audio file. Save, reply and forward first halt any running speech and
 * audio, then hand off to other view models through the messenger.
 */
using PrivaTix.Common.Configs;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;

namespace PrivaTix.ViewModel
{
    /// <summary>
    /// View model for reading one mail, registered through the locator attribute under the
    /// "ReadEMailView" key.
    /// </summary>
    [Locator("ReadEMailView")]
    public class ReadEMailViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the settings used here. OnLoad reloads them, and every read of TTSrow replaces
        /// this instance with a freshly loaded one.
        /// </summary>
        private UserSettings userSettings = new UserSettings();
        /// <summary>
        /// Width of the primary screen in pixels, read once when the instance is built. MaxWidth
        /// derives its value from it.
        /// </summary>
        private int deskWidth = Screen.PrimaryScreen.Bounds.Width;

        /// <summary>
        /// Short paths of the saved .wav attachments, in attachment order. OnLoad fills them from
        /// index 0 up, and playback reads them at attach_audio until it reaches a null slot. The
        /// array holds at most 255 paths.
        /// </summary>
        private string[] file_names = new string[255];

        private EMail mEMail;
        private RelayCommand mShowCommand;
        private RelayCommand mSaveContactCommand;
        private RelayCommand mSaveAttachmentCommand;
        private RelayCommand mReplyCommand;
        private RelayCommand mReplyAllCommand;
        private RelayCommand mForwardCommand;
        private RelayCommand mCloseEMailCommand;
        private RelayCommand mPrintEMailCommand;
        private RelayCommand mTextToSpeechCommand;
        private RelayCommand mTextToSpeechStopCommand;
        private RelayCommand mOnLoadCommand;
        private RelayCommand mOnCloseCommand;
        private RelayCommand mPlayAudioMailCommand;
        private RelayCommand mPlayPauseAudioMailCommand;
        private RelayCommand mTextToSpeechPlayPauseCommand;
        private RelayCommand mEmpTextToSpeechCommmand;
        private RelayCommand mAudioMailStopCommand;
        private RelayCommand mOnNavigating;
        /// <summary>
        /// isPlaying and isPaused track the speech synthesizer. The two properties Vorlesen_started
        /// and Vorlesen_stopped are derived from them.
        /// </summary>
        private bool isPlaying = false;
        private bool isPaused = false;
        /// <summary>
        /// AudioMailisEnabled is true when OnLoad found at least one .wav attachment. The playing
        /// and paused flags drive Audiomail_started and Audiomail_stopped.
        /// </summary>
        private bool AudioMailisEnabled = false;
        private bool AudioMailisPlaying = false;
        private bool AudioMailisPaused = false;

        /// <summary>
        /// count is the number of .wav paths stored in file_names. attach_audio is the index of the
        /// next file to play. emp is 1 while the recipient list is being read aloud and is reset to
        /// 0 when speech ends or is stopped.
        /// </summary>
        private int count = 0, attach_audio = 0, click = 0, emp = 0;

        /// <summary>
        /// The polling timer. StartTimer replaces it each time playback or speech begins.
        /// </summary>
        private DispatcherTimer timer;

        public ICommand OnCloseCmd
        {
            // Wraps CloseEMail, which is also what CloseEMailCmd runs.
            get { return mOnCloseCommand ?? new RelayCommand(CloseEMail); }
        }

        public ICommand OnLoadCmd
        {
            get { return mOnLoadCommand ?? new RelayCommand(OnLoad); }
        }

        public int MaxWidth
        {
            get
            {
                // Leaves 300 pixels of the screen free. For example, a 1920-pixel screen gives a
                // maximum width of 1620.
                return deskWidth - 300;
            }
        }

        public double MaxHeight
        {
            get
            {
                // Row height that follows the configured font size plus 25. For example, a font
                // size of 12 gives 37.
                return Convert.ToInt32(userSettings.FontSize) + 25;
            }
        }

        /// <summary>
        /// Mail body in which each inline image reference is replaced by a data URI, so the image
        /// shows without separate files. PrintEMail also uses this value.
        /// </summary>
        public string HTMLContent
        {
            get
            {
                string output = EMail.Content;
                int start;
                bool endFound;

                foreach (MimeData attachment in EMail.EMailData.Attachments)
                {
                    // First tries to match the reference by file name, then by content id. Only
                    // the first occurrence for each attachment is replaced.
                    start = output.IndexOf("cid:" + attachment.FileName);
                    if (start == -1)
                    {
                        start = output.IndexOf("cid:" + attachment.ContentId);
                    }
                    if (start != -1)
                    {
                        int end = start;
                        endFound = false;
                        // Scans forward from "cid:" to the next double quote, which ends the
                        // attribute value. If no quote follows, this attachment is left unchanged.
                        for (; end < output.Count(); end++)
                        {
                            if (output[end] == '\"')
                            {
                                endFound = true;
                                break;
                            }
                        }
                        if (endFound)
                        {
                            // Replaces the reference, up to but not including the quote, with the
                            // embedded data. For example, src="cid:logo.png" becomes
                            // src="data:image/png;base64,..." followed by the Base64 of the
                            // attachment bytes.
                            output = output.Remove(start, (end - start));
                            String replace = "data:" + attachment.ContentType + ";base64,";
                            replace += Convert.ToBase64String(attachment.Data);
                            output = output.Insert(start, replace);
                        }
                    }
                }

                return output;

            }
        }

        /// <summary>
        /// Height of the speech control row. When speech is enabled it takes the remaining space as
        /// one star; otherwise it shrinks to 5 pixels.
        /// </summary>
        public GridLength MySize
        {
            get
            {
                if (userSettings.UseTTS)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(5, GridUnitType.Pixel);
                }
            }
        }


        /// <summary>
        /// Starts a one-second dispatcher timer whose ticks call timer_Tick on the UI thread, where
        /// the playback flags are checked and reset.
        /// </summary>
        private void StartTimer()
        {
            // A running timer is stopped before the next one replaces it.
            if (timer != null)
                timer.Stop();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }


        /// <summary>
        /// Sends a textual MCI command. It returns 0 on success, and any reply, such as the stream
        /// mode, is written into strReturn.
        /// </summary>
        [DllImport("winmm.dll")]
        private static extern int mciSendString(
            string lpstrCommand,
            StringBuilder strReturn,
            int uReturnLength,
            int hwndCallback);

        /// <summary>
        /// Writes the short form of path into shortPath. The result is stored in file_names, which
        /// the MCI open command uses.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)]string path,
        [MarshalAs(UnmanagedType.LPTStr)]StringBuilder shortPath, int shortPathLength);


        /// <summary>
        /// One synthesizer shared by every instance of this class. Each OnLoad disposes the
        /// previous one and builds a new one, and TextToSpeechStop does the same.
        /// </summary>
        static SpeechSynthesizer speaker = null;
        /// <summary>
        /// Receives the reply to the MCI status query on each timer tick.
        /// </summary>
        static private StringBuilder returnData;

        /// <summary>
        /// Runs every second while speech or audio is active. It resets the button flags once
        /// nothing is playing, and when an audio file has finished it starts the next queued one.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            returnData = new StringBuilder(128);
            // Asks for the mode of the "AudioStream" alias. When no stream is open the call fails
            // and the reply buffer stays empty.
            int result = mciSendString("status AudioStream mode", returnData, 128, 0);



            // Speech has ended and no audio stream answered. The TTS flags are cleared when speech
            // is enabled, the audio flags are cleared when the mail has a .wav attachment, and
            // polling stops.
            if ((speaker != null) && (speaker.State != SynthesizerState.Speaking) && (speaker.State != SynthesizerState.Paused) && ((returnData.Length <= 0)))
            {
                if (userSettings.UseTTS)
                {
                    isPlaying = false;
                    isPaused = false;
                    RaisePropertyChanged("Vorlesen_started");
                    RaisePropertyChanged("Vorlesen_stopped");

                }

                foreach (MimeData attachment in EMail.EMailData.Attachments)
                {
                    // A file counts as audio only when the text after its last dot is "wav",
                    // ignoring case. For example, "memo.WAV" matches, while "wav" alone, which has
                    // no dot, does not.
                    string[] split = attachment.FileName.Split(new Char[] { '.' });
                    if (split.Length > 1 && split[split.Length - 1].Equals("wav", StringComparison.OrdinalIgnoreCase))
                    {

                        AudioMailisPlaying = false;
                        AudioMailisPaused = false;
                        RaisePropertyChanged("Audiomail_started");
                        RaisePropertyChanged("Audiomail_stopped");
                    }

                }
                timer.Stop();
                emp = 0;


            }

            // A failed status query means there is no open stream to inspect, so the checks below
            // are skipped.
            if (result != 0)
            {
                return;
            }
            // Any mode other than playing or paused, for example when the file has run to its end,
            // closes the stream and moves on.
            if (returnData.ToString() != "playing" && returnData.ToString() != "paused")
            {
                if (userSettings.UseTTS)
                {
                    isPlaying = false;
                    isPaused = false;
                    RaisePropertyChanged("Vorlesen_started");
                    RaisePropertyChanged("Vorlesen_stopped");
                }
                AudioMailisPlaying = false;
                AudioMailisPaused = false;
                RaisePropertyChanged("Audiomail_started");
                RaisePropertyChanged("Audiomail_stopped");
                result = mciSendString("close AudioStream", null, 0, 0);



                // Plays the next queued file if one exists. Otherwise the index goes back to 0, so
                // the next play starts from the first file again. For example, with two files the
                // index runs 0, 1, 2, and at slot 2, which is null, it returns to 0.
                if (file_names[attach_audio] != null)
                {
                    playattachmentwave();
                }
                else
                {
                    attach_audio = 0;

                }

                timer.Stop();


            }


        }

        public UserSettings UserSettings
        {
            get { return userSettings; }
        }

        /// <summary>
        /// Must be called after EMail is set. It prepares audio playback and the synthesizer, and
        /// it starts reading aloud right away if the settings ask for it.
        /// </summary>
        public void OnLoad()
        {
            userSettings.LoadUserSettings();
            // MySize depends on the settings that were just loaded, so the row height is
            // refreshed.
            RaisePropertyChanged("MySize");

            string path;
            string[] split;
            StringBuilder shortPathBuilder = new StringBuilder(255);

            foreach (MimeData attachment in EMail.EMailData.Attachments)
            {
                split = attachment.FileName.Split(new Char[] { '.' });
                if (split.Length > 1 && split[split.Length - 1].Equals("wav", StringComparison.OrdinalIgnoreCase))
                {

                    // Saves each .wav attachment under its safe file name in the received-audio
                    // folder, then queues the short form of that path for MCI playback.
                    attachment.Save(Path.Combine(UserDataStorageHelper.GetReceivedAudioEMailPath(), attachment.SafeFileName));
                    path = Path.Combine(UserDataStorageHelper.GetReceivedAudioEMailPath(), attachment.SafeFileName);
                    GetShortPathName(path, shortPathBuilder, shortPathBuilder.Capacity);

                    // count is not reset here, so the paths are appended after any entries already
                    // in file_names.
                    file_names[count] = shortPathBuilder.ToString();

                    count++;
                }

            }

            attach_audio = 0;
            if (count == 0)
            {
                // The flag is switched between the two notifications. A binding that reads on
                // notification therefore sees false for both Audiomail_started and
                // Audiomail_stopped.
                AudioMailisPaused = true;
                RaisePropertyChanged("Audiomail_started");
                AudioMailisPaused = false;
                RaisePropertyChanged("Audiomail_stopped");

                AudioMailisEnabled = false;
                RaisePropertyChanged("Audiomail_enabled");

            }

            else
            {
                // Enables the audio button only when at least one .wav attachment was queued.
                AudioMailisEnabled = true;
                RaisePropertyChanged("Audiomail_enabled");
            }

            if (!userSettings.UseTTS)
            {
                // Uses the same switch as above, so that when speech is turned off, both speech
                // controls read false.
                isPaused = true;
                RaisePropertyChanged("Vorlesen_started");
                isPaused = false;
                RaisePropertyChanged("Vorlesen_stopped");
            }


            // The synthesizer of the mail read before is released.
            if (speaker != null)
                speaker.Dispose();
            speaker = new SpeechSynthesizer();
            speaker.SetOutputToDefaultAudioDevice();
            speaker.Rate = Convert.ToInt32(userSettings.Rate);
            // The volume is fixed at 100, and the rate comes from the settings.
            speaker.Volume = 100;

            // The voice named in the settings is used unless it is "Default". In that case an
            // adult female voice is chosen by hint.
            if (userSettings.Voice.ToString() != "Default")
            {
                speaker.SelectVoice(userSettings.Voice);


            }

            else
            {
                speaker.SelectVoiceByHints(VoiceGender.Female, VoiceAge.Adult);

            }


            if (userSettings.UseTextToSpeech)
            {
                TextToSpeech();
            }


        }

        public EMail EMail
        {
            get
            {
                return this.mEMail;
            }
            set
            {
                // Notifies only when a different mail object is assigned.
                if (value != this.mEMail)
                {
                    this.mEMail = value;
                    RaisePropertyChanged("EMail");

                }
            }
        }

        /// <summary>
        /// True only when a mail is set and its sender address is not yet in the address book. It
        /// controls whether the mail can be saved as a contact.
        /// </summary>
        public bool ContactIsNotInAdressBook
        {
            get
            {
                if (EMail != null && !UserData.AdressBook.CheckEMailAdressAlreadyExits(EMail.Sender.Address))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Uses the contact image if the sender is a known contact who has one. Otherwise it falls
        /// back to the default contact image symbol.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (UserData.AdressBook.CheckEMailAdressAlreadyExits(EMail.Sender.Address))
                {
                    Contact contact = UserData.AdressBook.GetContactForEMail(EMail.Sender.Address);
                    if (contact.HasImage)
                    {
                        return contact.ImageFilePath;
                    }
                    return Symbols["PrivaTix.Common.Contacts.ContactDefaultImage"];
                }

                return Symbols["PrivaTix.Common.Contacts.ContactDefaultImage"];
            }
        }



        /// <summary>
        /// Builds a new list of attachment file names, in attachment order, on each read.
        /// </summary>
        public List<string> AttachmentList
        {
            get
            {
                List<string> AttachList = new List<string>();
                foreach (MimeData attachment in EMail.EMailData.Attachments)
                {
                    AttachList.Add(attachment.FileName);
                }
                return AttachList;
            }
        }



        public ReadEMailViewModel()
        {

        }

        /// <summary>
        /// Assigns the mail through the property setter, so EMail change notification fires.
        /// </summary>
        public ReadEMailViewModel(EMail e)
        {
            EMail = e;
        }

        public ICommand ShowCmd
        {
            // Wraps Show, which puts this view on screen.
            get { return mShowCommand ?? new RelayCommand(Show); }
        }

        /// <summary>
        /// Start button state for speech. It is true only when speech is neither playing nor
        /// paused.
        /// </summary>
        public bool Vorlesen_started
        {
            get
            {
                if (!isPlaying && !isPaused)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reloads the settings on each read and replaces the userSettings field. It is true when
        /// speech is turned off.
        /// </summary>
        public bool TTSrow
        {
            get
            {
                userSettings = new UserSettings();
                userSettings.LoadUserSettings();
                if (!userSettings.UseTTS)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Stop button state for speech. It is true while speech is playing or paused, which is the
        /// opposite of Vorlesen_started.
        /// </summary>
        public bool Vorlesen_stopped
        {
            get
            {
                if (isPaused || isPlaying)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Start button state for audio. It is true only when no file is playing or paused.
        /// </summary>
        public bool Audiomail_started
        {
            get
            {
                if (!AudioMailisPlaying && !AudioMailisPaused)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Stop button state for audio, the opposite of Audiomail_started.
        /// </summary>
        public bool Audiomail_stopped
        {
            get
            {
                if (AudioMailisPlaying || AudioMailisPaused)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool Audiomail_enabled
        {
            get
            {
                return AudioMailisEnabled;
            }
        }

        public ICommand PlayAudioMailCmd
        {
            // The command is created once and kept in its field.
            get { return mPlayAudioMailCommand ?? (mPlayAudioMailCommand = new RelayCommand(playattachmentwave)); }
        }

        /// <summary>
        /// Opens the file at attach_audio under the fixed alias "AudioStream", plays it, and moves
        /// the index to the next file. The timer then watches for the end of playback.
        /// </summary>
        public void playattachmentwave()
        {


            // The path is wrapped in quotes. If the open fails, a message box is shown and the
            // play command below is still sent.
            int result = mciSendString("open \"" + file_names[attach_audio] + "\" type mpegvideo alias AudioStream", null, 0, 0);
            if (result != 0)
            {
                MessageBox.Show("Fehler beim öffnen des Streams", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }


            result = mciSendString("play AudioStream notify", null, 0, 0);
            if (result == 0)
            {

                AudioMailisPlaying = true;
                AudioMailisPaused = false;
                RaisePropertyChanged("Audiomail_started");
                RaisePropertyChanged("Audiomail_stopped");

            }
            else
            {
                MessageBox.Show("Fehler beim Wiedergeben der Datei", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Advances the index even when playback failed, so the next attempt goes to the
            // following file.
            attach_audio++;


            StartTimer();




        }

        public ICommand PlayPauseAudioMailCmd
        {
            get { return mPlayPauseAudioMailCommand ?? new RelayCommand(PlayPauseAudioMail); }
        }

        /// <summary>
        /// Toggles audio based on AudioMailisPlaying. A playing stream is paused; in every other
        /// state a resume is sent. The flags change only when the MCI call succeeds.
        /// </summary>
        public void PlayPauseAudioMail()

        {

            int result;

            if (AudioMailisPlaying)
            {
                result = mciSendString("pause AudioStream notify", null, 0, 0);
                if (result == 0)
                {
                    AudioMailisPlaying = false;
                    AudioMailisPaused = true;
                    RaisePropertyChanged("Audiomail_started");
                    RaisePropertyChanged("Audiomail_stopped");

                }
                else
                {
                    MessageBox.Show("Fehler beim Wiedergeben der Datei", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                result = mciSendString("resume AudioStream notify", null, 0, 0);
                if (result == 0)
                {
                    AudioMailisPlaying = true;
                    AudioMailisPaused = false;
                    RaisePropertyChanged("Audiomail_started");
                    RaisePropertyChanged("Audiomail_stopped");

                }

                else
                {
                    MessageBox.Show("Fehler beim Wiedergeben der Datei", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);

                }

            }
        }


        /// <summary>
        /// Does nothing without a mail. Otherwise it asks the shell to show this view model and the
        /// read-mail header, then marks the mail as read.
        /// </summary>
        public void Show()
        {
            if (EMail != null)
            {
                Messenger.Instance.Send<ViewModelBase>(this, "cmdSetCurrentContent");
                Messenger.Instance.Send("cmdSetHeaderReadEMail");

                MarkEMailAsRead();
            }
        }

        public ICommand SaveContactCmd
        {
            get { return mSaveContactCommand ?? new RelayCommand(SaveContact); }
        }

        /// <summary>
        /// Starts the add-contact flow with the sender address already filled in. It runs only when
        /// that address is not yet in the address book.
        /// </summary>
        public void SaveContact()
        {
            if (EMail != null && !UserData.AdressBook.CheckEMailAdressAlreadyExits(EMail.Sender.Address))
            {
                Contact contact = new Contact();
                contact.EMail = EMail.Sender.Address;
                EditContactViewModel editContactViewModel = new EditContactViewModel();
                editContactViewModel.Contact = contact;
                // Setting Parent lets the contact editor refer back to this view model.
                editContactViewModel.Parent = this;
                if (editContactViewModel.EditContactCmd != null)
                {
                    editContactViewModel.EditContactCmd.Execute(null);
                }
                Messenger.Instance.Send("cmdSetHeaderAddContact");
            }
        }

        public ICommand SaveAttachmentCmd
        {
            get { return mSaveAttachmentCommand ?? new RelayCommand(SaveAttachments); }
        }

        /// <summary>
        /// Opens the folder in Explorer, but only if it exists.
        /// </summary>
        private static void OpenExplorer(string path)
        {
            if (Directory.Exists(path))
            {
                Process.Start("explorer.exe", path);
            }
        }

        /// <summary>
        /// Halts speech and audio, then saves every attachment. With the FileSave setting the files
        /// go straight to the configured folder, which then opens if anything was saved; otherwise
        /// a save dialog is shown for each attachment. Errors are logged and rethrown.
        /// </summary>
        public void SaveAttachments()
        {
            try
            {
                if (userSettings.UseTTS)
                {
                    TextToSpeechStop();
                }

                if (AudioMailisPlaying || AudioMailisPaused)
                {
                    AudioMailStop();
                }



                if (EMail != null && EMail.EMailData != null)
                {


                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.RestoreDirectory = true;
                    // Here count counts the saved attachments, and Explorer opens only when it is
                    // above 0.
                    count = 0;

                    if (UserSettings.FileSave)
                    {
                        foreach (MimeData attachment in EMail.EMailData.Attachments)
                        {
                            attachment.Save(Path.Combine(userSettings.FilePath, attachment.SafeFileName));
                            count++;
                        }
                        if (count > 0)
                        {
                            OpenExplorer(userSettings.FilePath);
                        }

                    }
                    else
                    {
                        foreach (MimeData attachment in EMail.EMailData.Attachments)
                        {
                            sfd.FileName = attachment.FileName;
                            sfd.AddExtension = true;
                            // A name without a dot has no extension, and the filter then shows all files.
                            string extension = Path.GetExtension(attachment.FileName).TrimStart('.');
                            sfd.DefaultExt = extension;
                            // For example, "report.pdf" gives the default extension "pdf" and the
                            // filter "pdf Dateien (*.pdf*)|*.pdf*".
                            sfd.Filter = extension + " Dateien (*." + extension + "*)|*." + extension + "*";
                            // Cancelling the dialog skips only that attachment; the loop goes on
                            // to the next one.
                            if (sfd.ShowDialog() == DialogResult.OK)
                            {
                                attachment.Save(sfd.FileName);

                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("[SaveAttachments] " + e.Message);
                throw e;
            }
        }

        public ICommand ReplyCmd
        {
            get { return mReplyCommand ?? new RelayCommand(ReplyToEMail); }
        }
        /// <summary>
        /// Shared by reply, reply-all and forward. It stops speech and audio, builds a quoted reply
        /// through the mail library using the given subject prefix and HTML template, and wraps the
        /// result in a new compose view model that is marked as a new sent mail.
        /// </summary>
        private WriteEMailViewModel getWriteEMailViewModel(String prefix, String htmlTemplate)
        {
            if (userSettings.UseTTS)
            {
                TextToSpeechStop();
            }

            if (AudioMailisPlaying || AudioMailisPaused)
            {
                AudioMailStop();
            }

            if (speaker != null)
            {
                speaker.SpeakAsyncCancelAll();
            }

            IMail textMail = EMail.EMailData;
            IMail htmlMail = EMail.EMailData;

            // The library fills the template placeholders from the original mail, with [QuoteHtml]
            // taking the quoted body. For example, prefix "AW:" and subject "Hello" give "AW:
            // Hello".
            ReplyBuilder builder = htmlMail.Reply();
            builder.IncludeAttachments = true;
            builder.HtmlReplyTemplate = htmlTemplate;
            builder.SubjectReplyTemplate = prefix + " [Original.Subject]";
            MailBuilder replyMailBuilder = builder.Reply(textMail.Sender);

            IMail replyMail = replyMailBuilder.Create();

            // A plain-text mail yields a reply without HTML. In that case the body is turned into
            // HTML by converting each newline into <br />, a mail is built from it, and that mail
            // is replied to again so the template is applied to HTML.
            if (replyMail.HtmlData == null)
            {

                string htmldata = "";
                htmldata = EMail.Content;
                htmldata = htmldata.Replace("\n", "<br />");
                replyMailBuilder.Html = htmldata;

                replyMail = replyMailBuilder.Create();
                ReplyBuilder htmlReplyBuilder = replyMail.Reply();
                htmlReplyBuilder.IncludeAttachments = true;
                htmlReplyBuilder.HtmlReplyTemplate = htmlTemplate;
                htmlReplyBuilder.SubjectReplyTemplate = prefix + " [Original.Subject]";
                replyMailBuilder = htmlReplyBuilder.Reply(textMail.Sender);

                replyMail = replyMailBuilder.Create();

            }
            // The new compose model gets a copy of the attachment names and the subject, body and
            // data of the reply. Parent points back to this reader.
            return new WriteEMailViewModel
            {
                EMail =
                {
                    Attachments = new List<string>(EMail.Attachments),
                    Subject = replyMail.Subject,
                    EMailData = replyMail,
                    Content = replyMail.HtmlData.Text,
                    SourceListView = EMailListViewType.Sent,
                    CurrentListView = EMailListViewType.Sent,
                    EMailState = EMailState.New
                },
                Parent = this

            };
        }

        /// <summary>
        /// Builds a reply with the "AW:" prefix, adds the original sender as the only recipient,
        /// and shows the compose view along with its header.
        /// </summary>
        public void ReplyToEMail()
        {
            try
            {
                string htmlTemplate = @"
                             [Html]
                             <br /><br />
                             Am [Original.Date] schrieb [Original.Sender.Name]:
                             <br /><br />
                             ------------------- Original Nachricht ------------------- :
                             <br /><br />
                                 [QuoteHtml] 
                             <br /><br />
                             --------------Ende der Original Nachricht-----------------
                             <br /><br />";

                WriteEMailViewModel writeEMailViewModel = getWriteEMailViewModel("AW:", htmlTemplate);

                Contact contact = new Contact();
                contact.EMail = EMail.EMailData.Sender.Address;
                writeEMailViewModel.EMail.Recipients.Add(contact);

                // The compose view is shown only when its show command can run. The window-title
                // command is set after it is shown.
                if (writeEMailViewModel.ShowCmd.CanExecute(null))
                {
                    writeEMailViewModel.ShowCmd.Execute(null);
                    writeEMailViewModel.CmdSetWindowTitle = "cmdSetHeaderReplyEMail";

                    Messenger.Instance.Send("cmdSetHeaderReplyEMail");
                }
            }
            catch (Exception e)
            {
                Logger.Error("[ReplyToEMail" + e.Message);
                throw e;
            }
        }

        public ICommand ReplyAllCmd
        {
            get { return mReplyAllCommand ?? (mReplyAllCommand = new RelayCommand(ReplyAllToEMail)); }
        }

        /// <summary>
        /// Builds an "AW:" reply addressed to the sender plus every To, Cc and Bcc entry of the
        /// original. Addresses are added as they come, so one that appears in several lists is
        /// added more than once.
        /// </summary>
        public void ReplyAllToEMail()
        {
            try
            {
                string htmlTemplate = @"
                             [Html]
                             <br /><br />
                             Am [Original.Date] schrieb [Original.Sender.Name]:
                             <br /><br />
                             ------------------- Original Nachricht ------------------- :
                             <br /><br />
                                [QuoteHtml]
                             <br /><br />
                             --------------Ende der Original Nachricht-----------------
                             <br /><br />";

                WriteEMailViewModel writeEMailViewModel = getWriteEMailViewModel("AW:", htmlTemplate);

                IMail replyAllMessage = EMail.EMailData;
                Contact contactSender = new Contact();
                contactSender.EMail = replyAllMessage.Sender.Address;
                writeEMailViewModel.EMail.Recipients.Add(contactSender);
                foreach (MailAddress to in replyAllMessage.To)
                {
                    Contact contactTo = new Contact();
                    // Takes the first mailbox of each address entry, so a group entry contributes
                    // only its first member.
                    contactTo.EMail = to.GetMailboxes()[0].Address;
                    writeEMailViewModel.EMail.Recipients.Add(contactTo);
                }

                foreach (MailAddress cc in replyAllMessage.Cc)
                {
                    Contact contactCc = new Contact();
                    contactCc.EMail = cc.GetMailboxes()[0].Address;
                    writeEMailViewModel.EMail.Recipients.Add(contactCc);
                }

                foreach (MailAddress bcc in replyAllMessage.Bcc)
                {
                    Contact contactBcc = new Contact();
                    contactBcc.EMail = bcc.GetMailboxes()[0].Address;
                    writeEMailViewModel.EMail.Recipients.Add(contactBcc);
                }

                if (writeEMailViewModel.ShowCmd.CanExecute(null))
                {
                    writeEMailViewModel.ShowCmd.Execute(null);
                    writeEMailViewModel.CmdSetWindowTitle = "cmdSetHeaderReplyAllEMail";
                    Messenger.Instance.Send("cmdSetHeaderReplyAllEMail");
                }
            }
            catch (Exception e)
            {
                Logger.Error("[ReplyAllToEMail" + e.Message);
                throw e;
            }
        }

        public ICommand ForwardCmd
        {
            get { return mForwardCommand ?? new RelayCommand(ForwardEMail); }
        }

        /// <summary>
        /// Builds a reply with the "WG:" prefix. If the mail has attachments, it asks whether to
        /// forward them, and if the answer is yes it copies each one to the temp folder and adds it
        /// to the compose view already checked.
        /// </summary>
        public void ForwardEMail()
        {
            try
            {
                string htmlTemplate = @"
                             [Html]
                             <br /><br />
                             Am [Original.Date] schrieb [Original.Sender.Name]:
                             <br /><br />
                             ------------------- Original Nachricht ------------------- :
                             <br /><br />
                                [QuoteHtml]
                             <br /><br />
                             --------------Ende der Original Nachricht-----------------
                             <br /><br />";

                WriteEMailViewModel writeEMailViewModel = getWriteEMailViewModel("WG:", htmlTemplate);

                if (EMail.Attachments != null && EMail.EMailData.Attachments.Count > 0)
                {
                    if (MessageBoxResult.Yes == MessageBox.Show(Translations["PrivaTix.ReadEMailView.DialogForwardAttachments.Text"], Translations["PrivaTix.ReadEMailView.DialogForwardAttachments.Title"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {

                        foreach (MimeData attachment in EMail.EMailData.Attachments)
                        {
                            // Each attachment is saved under its safe file name in the temp
                            // folder, and that path is added both to the mail's attachment list
                            // and to the checkable list of the view.
                            string tempPath = Path.Combine(UserDataStorageHelper.GetTempPath(), attachment.SafeFileName);
                            attachment.Save(tempPath);
                            writeEMailViewModel.EMail.Attachments.Add(tempPath);

                            BoolStringValue bsv = new BoolStringValue();
                            bsv.Value = true;
                            bsv.Text = tempPath;
                            writeEMailViewModel.AttachmentList.Add(bsv);
                        }
                    }
                }

                if (writeEMailViewModel.ShowCmd.CanExecute(null))
                {
                    writeEMailViewModel.ShowCmd.Execute(null);
                    writeEMailViewModel.CmdSetWindowTitle = "cmdSetHeaderForwardEMail";
                    Messenger.Instance.Send("cmdSetHeaderForwardEMail");
                }
            }
            catch (Exception e)
            {
                Logger.Error("[ForwardEMail" + e.Message);
                throw e;
            }
        }
        public ICommand textToSpeechCmd
        {
            get { return mTextToSpeechCommand ?? new RelayCommand(TextToSpeech); }
        }

        /// <summary>
        /// Reads the sender and date, then the subject, then the body as plain text. The three
        /// parts are queued as separate asynchronous utterances, and the timer detects when speech
        /// ends.
        /// </summary>
        public void TextToSpeech()
        {
            // Uses the same flag switch as OnLoad, so that both audio controls read false while
            // speech is starting.
            AudioMailisPaused = true;
            RaisePropertyChanged("Audiomail_started");
            AudioMailisPaused = false;
            RaisePropertyChanged("Audiomail_stopped");
            RaisePropertyChanged("Vorlesen_started");
            RaisePropertyChanged("Vorlesen_stopped");
            if (speaker != null)
            {

                HtmlToText ht = new HtmlToText();
                speaker.Rate = Convert.ToInt32(userSettings.Rate);
                string sender = "";
                // If the sender has no display name, only the address is spoken.
                if (EMail.Sender.Name != "")
                {
                    sender = EMail.Sender.Name + " " + EMail.Sender.Address;
                }
                else
                {
                    sender = EMail.Sender.Address;
                }
                string date_sender = "Der Absender der Email ist " + sender + ". Das Email wurde um " + EMail.Date + "empfangen.";
                speaker.SpeakAsync(date_sender);
                speaker.SpeakAsync("Der Betreff der Nachricht ist " + EMail.Subject + " Die gesendete Nachricht ist");
                // The HTML body is converted to plain text so the markup is not read aloud.
                speaker.SpeakAsync(ht.Convert(EMail.Content));
                isPlaying = true;
                isPaused = false;
                RaisePropertyChanged("Vorlesen_started");
                RaisePropertyChanged("Vorlesen_stopped");

                StartTimer();
            }
        }

        public ICommand TextToSpeechPlayPauseCmd
        {
            get { return mTextToSpeechPlayPauseCommand ?? new RelayCommand(TextToSpeechPlayPause); }
        }

        public ICommand TextToSpeechStopCmd
        {
            get { return mTextToSpeechStopCommand ?? new RelayCommand(TextToSpeechStop); }
        }

        /// <summary>
        /// Acts only while speech is playing or paused. It cancels the speech and replaces the
        /// synthesizer with a new one set up as in OnLoad, then clears the speech flags and, for
        /// mails with a .wav attachment, the audio flags.
        /// </summary>
        public void TextToSpeechStop()
        {
            if ((isPlaying || isPaused))
            {
                // When the flags say active but the synthesizer is already idle, only click is
                // reset.
                if ((speaker.State == SynthesizerState.Speaking) || (speaker.State == SynthesizerState.Paused))
                {
                    speaker.SpeakAsyncCancelAll();
                    speaker.Dispose();
                    speaker = new SpeechSynthesizer();
                    speaker.SetOutputToDefaultAudioDevice();
                    speaker.Rate = Convert.ToInt32(userSettings.Rate);
                    speaker.Volume = 100;

                    if (userSettings.Voice.ToString() != "Default")
                    {
                        speaker.SelectVoice(userSettings.Voice);


                    }

                    else
                    {
                        speaker.SelectVoiceByHints(VoiceGender.Female, VoiceAge.Adult);

                    }
                    isPlaying = false;
                    isPaused = false;


                    foreach (MimeData attachment in EMail.EMailData.Attachments)
                    {
                        string[] split = attachment.FileName.Split(new Char[] { '.' });
                        if (split.Length > 1 && split[split.Length - 1].Equals("wav", StringComparison.OrdinalIgnoreCase))
                        {

                            AudioMailisPlaying = false;
                            AudioMailisPaused = false;
                            RaisePropertyChanged("Audiomail_started");
                            RaisePropertyChanged("Audiomail_stopped");

                        }

                    }
                    emp = 0;

                    RaisePropertyChanged("Vorlesen_started");
                    RaisePropertyChanged("Vorlesen_stopped");

                }
                click = 0;

            }



        }

        /// <summary>
        /// Pauses when speech is playing and the synthesizer is speaking. Resumes when speech is
        /// not playing and the synthesizer is paused. Any other combination changes nothing.
        /// </summary>
        public void TextToSpeechPlayPause()
        {
            if (isPlaying)
            {
                if (speaker.State == SynthesizerState.Speaking)
                {
                    speaker.Pause();
                    isPlaying = false;
                    isPaused = true;
                    RaisePropertyChanged("Vorlesen_started");
                    RaisePropertyChanged("Vorlesen_stopped");


                }
            }
            else
            {
                if (speaker.State == SynthesizerState.Paused)
                {
                    speaker.Resume();
                    isPlaying = true;
                    isPaused = false;
                    RaisePropertyChanged("Vorlesen_started");
                    RaisePropertyChanged("Vorlesen_stopped");

                }


            }

        }

        public ICommand AudioMailStopCmd
        {
            get { return mAudioMailStopCommand ?? new RelayCommand(AudioMailStop); }
        }

        /// <summary>
        /// Closes the audio stream. On success it clears the audio flags (and the speech flags when
        /// speech is enabled) and rewinds the index so the next play starts at the first file. On
        /// failure it shows an error box.
        /// </summary>
        public void AudioMailStop()
        {
            int result = mciSendString("close AudioStream notify", null, 0, 0);

            if (result == 0)
            {
                if (userSettings.UseTTS)
                {
                    isPlaying = false;
                    isPaused = false;
                    RaisePropertyChanged("Vorlesen_started");
                    RaisePropertyChanged("Vorlesen_stopped");

                }

                AudioMailisPlaying = false;
                AudioMailisPaused = false;
                RaisePropertyChanged("Audiomail_started");
                RaisePropertyChanged("Audiomail_stopped");
                attach_audio = 0;

            }
            else
            {
                MessageBox.Show("Fehler beim Wiedergeben der Datei", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public ICommand EmpTextToSpeechCmd
        {
            get { return mEmpTextToSpeechCommmand ?? new RelayCommand(EmpTextToSpeech); }
        }

        /// <summary>
        /// Reads the list of recipient addresses aloud, joined by commas. For example, two
        /// recipients are spoken as "a, b". The synthesizer must already exist, so OnLoad has to
        /// run first.
        /// </summary>
        public void EmpTextToSpeech()
        {
            AudioMailisPaused = true;
            RaisePropertyChanged("Audiomail_started");
            AudioMailisPaused = false;
            RaisePropertyChanged("Audiomail_stopped");

            isPlaying = true;
            isPaused = false;
            RaisePropertyChanged("Vorlesen_started");
            RaisePropertyChanged("Vorlesen_stopped");
            string emp_sender = "Die Empfänger der Email sind: " + string.Join(", ", EMail.Recipients.Select(c => c.EMail));
            speaker.SpeakAsync(emp_sender);


            // Marks that the recipient list is being read; the timer or TextToSpeechStop sets it
            // back to 0.
            emp = 1;

            StartTimer();
        }

        public ICommand PrintEMailCmd
        {
            get { return mPrintEMailCommand ?? new RelayCommand(PrintEMail); }
        }

        /// <summary>
        /// Loads the printable HTML into an off-screen WebBrowser. When the document has loaded,
        /// PrintDocument opens the print dialog. HTML mails get the header after the opening body
        /// tag; text mails are encoded and the header is put in front.
        /// </summary>
        public void PrintEMail()
        {
            WebBrowser webBrowser = new WebBrowser();
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(PrintDocument);
            // Starts from HTMLContent so inline images are embedded and appear in the printout.
            string content = HTMLContent;
            if (EMail.IsHTML)
            {
                content = InsertHTMLPrintContent(content);
            }
            else
            {
                content = InsertTextPrintContent(content);
            }
            webBrowser.DocumentText = content;


        }
        /// <summary>
        /// Builds the print header with From, the recipients separated by commas, subject, date,
        /// and a label over a rule above the body. Addresses and the subject are HTML-encoded. For
        /// example, two recipients give "a, b" with no comma after the last one.
        /// </summary>
        private string getPrintInsertText()
        {
            string htmlPrintContent = "<strong>" + Translations["PrivaTix.WriteEMailView.LblEMailFrom.Text"] + "</strong> " + WebUtility.HtmlEncode(EMail.Sender.Address) + "<br/>";

            htmlPrintContent += "<strong>" + Translations["PrivaTix.ReadEMailView.LblEMailTo.Text"] + "</strong> ";
            for (int i = 0; i < EMail.Recipients.Count; i++)
            {
                Contact contact = EMail.Recipients[i];
                htmlPrintContent += WebUtility.HtmlEncode(contact.EMail);
                if (i + 1 < EMail.Recipients.Count)
                {
                    htmlPrintContent += ", ";
                }
            }
            htmlPrintContent += "<br/>";

            htmlPrintContent += "<strong>" + Translations["PrivaTix.EMailListView.HeaderSubject.Text"] + ":</strong> " + WebUtility.HtmlEncode(EMail.Subject) + "<br/>";
            htmlPrintContent += "<strong>" + Translations["PrivaTix.ReadEMailView.LblSentDate.Text"] + ":</strong> " + EMail.Date + "<br/><br/>";
            htmlPrintContent += "<strong>" + Translations["PrivaTix.Common.Content.Text"] + ":</strong> <br/><hr/><br/>";

            return htmlPrintContent;
        }

        /// <summary>
        /// Encodes the whole text so any markup in it prints as literal characters, then puts the
        /// header in front.
        /// </summary>
        private string InsertTextPrintContent(string content)
        {
            return WebUtility.HtmlEncode(content).Insert(0, getPrintInsertText());

        }

        /// <summary>
        /// Finds the first "body" in the content and the next '&gt;' after it, and inserts the
        /// header right after that character. For example, in "&lt;body class=x&gt;Hi" the header
        /// goes just before "Hi".
        /// </summary>
        private string InsertHTMLPrintContent(string content)
        {
            int end = content.IndexOf("body");
            bool found = false;
            if (end != -1)
            {
                for (; end < content.Count(); end++)
                {
                    if (content[end] != '>')
                    {
                        continue;
                    }
                    else
                    {
                        found = true;
                        end++;
                        break;
                    }
                }
            }
            else
            {
                // Content without "body" is handled like plain text.
                return InsertTextPrintContent(content);
            }

            // If no '>' follows "body", the content is returned without a header.
            if (found)
            {
                content = content.Insert(end, getPrintInsertText());
            }

            return content;
        }

        /// <summary>
        /// Runs once the document has loaded. It shows the print dialog and then disposes the
        /// off-screen browser.
        /// </summary>
        private void PrintDocument(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            ((WebBrowser)sender).ShowPrintDialog();
            ((WebBrowser)sender).Dispose();
        }

        public ICommand CloseEMailCmd
        {
            get { return mCloseEMailCommand ?? new RelayCommand(CloseEMail); }
        }

        /// <summary>
        /// Stops polling, closes any audio stream and cancels speech. Then it goes back to the list
        /// the mail was opened from; any other source sends no message.
        /// </summary>
        public void CloseEMail()
        {
            if (timer != null)
            {
                timer.Stop();
            }

            // The result is not checked, so closing when no stream is open has no visible effect.
            int result = mciSendString("close AudioStream", null, 0, 0);
            if (speaker != null)
            {
                speaker.SpeakAsyncCancelAll();
            }

            switch (EMail.SourceListView)
            {
                case EMailListViewType.Received:
                    Messenger.Instance.Send("cmdShowReceivedMails");
                    break;

                case EMailListViewType.Sent:
                    Messenger.Instance.Send("cmdShowSentMails");
                    break;

                case EMailListViewType.Draft:
                    Messenger.Instance.Send("cmdShowDraftMails");
                    break;

                case EMailListViewType.Deleted:
                    Messenger.Instance.Send("cmdShowDeletedMails");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only an unread mail from the received list is changed. Its state becomes Read and its
        /// meta info is saved to the folder for its account. Errors are logged and rethrown.
        /// </summary>
        private void MarkEMailAsRead()
        {
            try
            {
                if (EMail.EMailState == EMailState.Unread && EMail.SourceListView == EMailListViewType.Received)
                {
                    if (EMail.SourceListView == EMailListViewType.Received)
                    {
                        // The path is the received folder, then the account type, then
                        // server_port_user. For example, server "mail", port 993 and user "u" give
                        // "mail_993_u".
                        string emailMetaInfoFilePath =
                            Path.Combine(
                                Path.Combine(UserDataStorageHelper.GetReceivedEMailPath(),
                                             EMail.EMailAccount.AccountType.ToString()),
                                EMail.EMailAccount.ServerName + "_" + EMail.EMailAccount.Port + "_" +
                                EMail.EMailAccount.UserName);

                        if (EMail.EMailState == EMailState.Unread)
                        {
                            EMail.EMailState = EMailState.Read;
                        }

                        MailHelper mailHelper = new MailHelper();
                        mailHelper.SaveEMailMetaInfo(emailMetaInfoFilePath, EMail);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("[MarkEMailAsRead] " + e.Message);
                throw e;
            }
        }
    }
}
