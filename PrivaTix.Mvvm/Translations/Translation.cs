/*
 * Holds one translatable text: a key, a description, and a dictionary from language to translated
 * text. Texts is created empty on first read, so it never returns null. AddTranslation inserts a
 * language or overwrites an existing one. For example, adding ("de", "A") and then ("de", "B")
 * leaves a single entry with "B". Only replacing the whole Texts dictionary raises a change
 * notification; AddTranslation does not.
 */
using System.Collections.Generic;
using PrivaTix.Mvvm.Model;
namespace PrivaTix.Mvvm.Translations {
    public class Translation : ModelBase {
        #region Properties
        private string mKey = null;
        public string Key {
            get {
                return mKey;
            }

            set {
                if (mKey != value) {
                    mKey = value;
                    RaisePropertyChanged("Key");
                }
            }
        }

        private Dictionary<string, string> mTexts;
        public Dictionary<string, string> Texts {
            get {
                if (mTexts == null) {
                    mTexts = new Dictionary<string, string>();
                }

                return mTexts;
            }

            set {
                if (mTexts != value) {
                    mTexts = value;
                    RaisePropertyChanged("Texts");
                }
            }
        }

        private string mDescription = null;
        public string Description {
            get {
                return mDescription;
            }

            set {
                if (mDescription != value) {
                    mDescription = value;
                    RaisePropertyChanged("Description");
                }
            }
        }
        #endregion


        #region Methods
        public Translation() {
        }

        public Translation(string key, string description) {
            this.Key = key;
            this.Description = description;
        }

        /// <summary>
        /// ContainsKey guards Add, which would throw on a duplicate key. A null language throws in
        /// ContainsKey.
        /// </summary>
        public void AddTranslation(string language, string translation) {
            if (!this.Texts.ContainsKey(language)) {
                this.Texts.Add(language, translation);
            }
            else {
                this.Texts[language] = translation;
            }
        }
        #endregion
    }
}
