/*
 * Pairs a Contact with a selection flag, so a list can bind to both and be notified when either
 * changes. The parameterless constructor starts with a new Contact, unselected. The other
 * constructor stores the given contact as is, null included. Both setters notify only when the
 * value actually differs.
 */
using PrivaTix.Mvvm.Model;

namespace PrivaTix.Common.Model
{
    public class ContactListItem : ModelBase
    {
        #region Ctor

        public ContactListItem()
        {
            m_contact = new Contact();
            m_isSelected = false;
        }

        public ContactListItem(Contact contact, bool isSelected)
        {
            m_contact = contact;
            m_isSelected = isSelected;
        }

        #endregion


        #region Properties

        public Contact Contact
        {
            get { return m_contact; }
            set
            {
                if (m_contact != value)
                {
                    m_contact = value;
                    RaisePropertyChanged("Contact");
                }
            }
        }
    
        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (value != m_isSelected)
                {
                    m_isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        #endregion

        #region Private Fields

        private Contact m_contact;
        private bool m_isSelected;

        #endregion
    }
}
