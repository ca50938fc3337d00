/*
 * Pairs a flag with a display text as a bindable model. Both setters raise PropertyChanged through
 * ModelBase, and only when the value really changes.
 */
using PrivaTix.Mvvm.Model;

namespace PrivaTix.Common.Helper
{
    public class BoolStringValue : ModelBase
    {
        #region Properties

        private string mText;

        public string Text {
            get { return mText; }
            set {
                if (value != mText) {
                    mText = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        private bool mValue;

        public bool Value {
            get { return mValue; }
            set {
                if (value != mValue) {
                    mValue = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        #endregion

        public BoolStringValue()
        {
        }

        /// <summary>
        /// Sets the fields directly, so building an instance raises no change notifications.
        /// </summary>
        public BoolStringValue(bool value, string text) {
            mValue = value;
            mText = text;
        }
    }
}
