using PrivaTix.Mvvm.Model;

namespace PrivaTix.Configuration.Translations
{
    /// <summary>
    /// One row of the translation editor: a key with its description and the text for one language.
    /// </summary>
    public class TranslationListItem : ModelBase
    {
        /// <summary>
        /// The translation text is set through its field, so a new row has no changes.
        /// </summary>
        public TranslationListItem(string key, string description, string language, string translation)
        {
            Key = key;
            Description = description;
            Language = language;
            mTranslation = translation;
        }

        #region Fields

        private string mKey;

        private string mDescription;

        private string mLanguage;

        private string mTranslation;

        private bool mHasChanges = false;
        #endregion // Fields

        #region Public Members
        /// <summary>
        /// Gets a flag that indicates wether a change has occurred
        /// </summary>
        public bool HasChanges
        {
            get { return this.mHasChanges; }
            set
            {
                if (this.mHasChanges != value)
                {
                    this.mHasChanges = value;
                    this.RaisePropertyChanged("HasChanges");
                }
            }
        }

        /// <summary>
        /// Gets the Key of the translation
        /// </summary>
        public string Key
        {
            get { return mKey; }
            // Key, Description and Language are fixed after construction; only the translation
            // text is editable.
            private set
            {
                if (mKey != value)
                {
                    mKey = value;
                    this.RaisePropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// Gets the Description of the translation
        /// </summary>
        public string Description
        {
            get { return mDescription; }
            private set
            {
                if (mDescription != value)
                {
                    mDescription = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets the Language of the translation.
        /// </summary>
        public string Language
        {
            get { return mLanguage; }
            private set
            {
                if (mLanguage != value)
                {
                    mLanguage = value;
                    this.RaisePropertyChanged("Language");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the translation text
        /// </summary>
        public string Translation
        {
            get { return mTranslation; }
            set
            {
                if (mTranslation != value)
                {
                    mTranslation = value;
                    this.HasChanges = true;
                    this.RaisePropertyChanged("Translation");
                }
            }
        }
        #endregion // Public Members
    }
}
