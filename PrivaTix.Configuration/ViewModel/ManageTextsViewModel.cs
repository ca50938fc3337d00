/*
 * Edits translation texts as a flat table. On the "cmdLoadTranslations" message it reads every
 * Translation through a TranslationEditor at the user translations path and splits each one into
 * one row per key and language in TranslationList. TranslationItems exposes only the rows of
 * CurrentLanguage, sorted by Key. Saving groups the rows back into one Translation per key, writes
 * them and navigates to the user settings screen. Leaving without saving asks for confirmation
 * when any row reports changes.
 */
using PrivaTix.Configuration.Translations;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.Translations;
using PrivaTix.Mvvm.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PrivaTix.Common.Helper;

namespace PrivaTix.Configuration.ViewModel
{
    [Locator("ManageTextsView")]
    public class ManageTextsViewModel : ViewModelBase
    {

        private RelayCommand cmdSave;
        private RelayCommand cmdBackToUserSettingsMenu;
        private TranslationEditor mTransEdit;
        private ObservableCollection<TranslationListItem> mTranslationList;
        /// <summary>
        /// Rows match this language when their Language string equals its ToString() result.
        /// </summary>
        private Language mCurrentLanguage;

        public Language CurrentLanguage
        {
            get
            {
                return this.mCurrentLanguage;
            }
            set
            {
                if (this.mCurrentLanguage != value)
                {
                    this.mCurrentLanguage = value;
                    RaisePropertyChanged("CurrentLanguage");
                    // Also raising TranslationItems makes the view re-read that getter, which
                    // rebuilds the filtered list for the new language.
                    RaisePropertyChanged("TranslationItems");
                }
            }
        }

        private CollectionViewSource mTranslations = new CollectionViewSource();

        public ManageTextsViewModel()
        {
            this.mTransEdit = new TranslationEditor();
            // Uses GetTranslationsPath, a different path from GetConfigTranslationsPath used by
            // MainWindowModel for the UI's own texts.
            this.mTransEdit.FilePath = UserDataStorageHelper.GetTranslationsPath();
 
            this.mTranslationList = new ObservableCollection<TranslationListItem>();
            this.mTranslations = new CollectionViewSource();
            // Nothing is loaded here; the list stays empty until "cmdLoadTranslations" arrives.
            Messenger.Instance.Register(this, "cmdLoadTranslations", this.LoadTranslations);
        }

        public CollectionViewSource TranslationItems
        {
            get
            {
                // ToList makes a snapshot, so later changes to TranslationList appear only once
                // TranslationItems is raised again.
                this.mTranslations.Source = this.TranslationList.Where(t => t.Language == this.CurrentLanguage.ToString()).ToList();
                // Clearing first stops every read from adding another duplicate sort description.
                this.mTranslations.SortDescriptions.Clear();
                this.mTranslations.SortDescriptions.Add(new SortDescription("Key", ListSortDirection.Ascending));
                return this.mTranslations;
            }
        }

        public ObservableCollection<TranslationListItem> TranslationList
        {
            get
            {
                if (this.mTranslationList == null)
                {
                    this.mTranslationList = new ObservableCollection<TranslationListItem>();
                }
                return this.mTranslationList;
            }
        }

        public ICommand SaveTextsCommand
        {
            get
            {
                if (this.cmdSave == null)
                {
                    this.cmdSave = new RelayCommand(this.SaveTexts);
                }
                return this.cmdSave;
            }
        }

        private void SaveTexts()
        {
            // Example: rows (K, de) and (K, en) become one Translation K holding both texts. Its
            // description comes from the first row with that key; later rows' descriptions are
            // ignored.
            Dictionary<string, Translation> transTmp = new Dictionary<string, Translation>();
            Translation newTrans;

            foreach (TranslationListItem item in this.TranslationList)
            {
                if (!transTmp.ContainsKey(item.Key))
                {
                    newTrans = new Translation(item.Key, item.Description);
                    newTrans.AddTranslation(item.Language, item.Translation);
                    transTmp.Add(item.Key, newTrans);
                }
                else
                {
                    transTmp[item.Key].AddTranslation(item.Language, item.Translation);
                }                
            }
            // Replaces the editor's whole list before writing, so the output holds exactly the
            // keys present in TranslationList.
            this.mTransEdit.TranslationList = transTmp.Values.ToList();
            this.mTransEdit.WriteTranslations();
            // After a save the screen is left with no prompt, sending the same two messages as the
            // back command.
            Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderUserSettings");
        }

        public ICommand ShowUserSettingsMenuCommand
        {
            get
            {
                if (this.cmdBackToUserSettingsMenu == null)
                {
                    this.cmdBackToUserSettingsMenu = new RelayCommand(this.ShowUserSettingsMenu);
                }
                return this.cmdBackToUserSettingsMenu;
            }
        }

        private void ShowUserSettingsMenu()
        {
            // True as soon as any single row reports HasChanges.
            bool hasChanges = this.mTranslationList
                .Where(ti => ti.HasChanges == true)
                .ToList()
                .Count > 0;

            // With unsaved changes the user must confirm leaving; answering No stays on this screen.
            if (!hasChanges
                || MessageBoxResult.Yes == MessageBox.Show(this.Translations["PrivaTix.Config.ManageTextsView.DlgChanges.Text"],
                                                           this.Translations["PrivaTix.Config.ManageTextsView.DlgChanges.Title"],
                                                           MessageBoxButton.YesNo,
                                                           MessageBoxImage.Question))
            {
                Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
                Messenger.Instance.Send("cmdSetHeaderUserSettings"); 
            }
        }

        private void LoadTranslations()
        {
            // Reloads from the file first, then clears, so rows from an earlier load are fully
            // replaced.
            this.mTransEdit.LoadTranslations();
            this.mTranslationList.Clear();
            
            string key;
            string desc;
            string translation;

            foreach (Translation trans in this.mTransEdit.TranslationList)
            {
                key = trans.Key;
                desc = trans.Description;
                
                foreach (string language in trans.Texts.Keys)
                {
                    translation = trans.Texts[language];

                    // One row per key and language: a key with three languages gives three rows.
                    // A new row counts as unchanged, so ShowUserSettingsMenu reacts only to later
                    // edits.
                    this.mTranslationList.Add(new TranslationListItem(key, desc, language, translation));
                }
            }

            // Needed because TranslationItems holds a snapshot; adding to the ObservableCollection
            // alone does not refresh the filtered view.
            RaisePropertyChanged("TranslationItems");
        }
    }
}
