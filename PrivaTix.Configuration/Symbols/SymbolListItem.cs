/*
 * Holds one symbol entry as a key paired with the path of its image file. Through ModelBase it
 * raises a change notification only when a value actually changes, so bound views refresh without
 * needless updates.
 */
using PrivaTix.Mvvm.Model;

namespace PrivaTix.Configuration.Symbols {
    public class SymbolListItem : ModelBase {

        #region Properties
        private string mKey;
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

        private string mImageFilePath;
        public string ImageFilePath {
            get {
                return mImageFilePath;
            }

            set {
                if (mImageFilePath != value) {
                    mImageFilePath = value;
                    RaisePropertyChanged("ImageFilePath");
                }
            }
        }
        #endregion
    }
}
