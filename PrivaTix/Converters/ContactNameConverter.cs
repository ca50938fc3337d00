using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using PrivaTix.Common.Model;

namespace PrivaTix.Converters
{
    /// <summary>
    /// Turns a list of contacts into a string of "; "-separated addresses, and turns such a string
    /// back into contacts.
    /// </summary>
    public class ContactNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retValue = string.Empty;

            if (value is IEnumerable)
            {
                List<Contact> list = ((IEnumerable)value).OfType<Contact>().ToList();

                foreach (Contact contact in list)
                {
                    // Every address gets "; " after it, so two contacts give "a@x; b@y; " and no
                    // contacts give an empty string.
                    retValue = retValue + contact.EMail + "; ";
                }
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<Contact> retValue = new List<Contact>();

            // Split the string in every element and add contacts to the list contacts
            // If a contact can not be found in the address book a contact object with the mail will be generated and added to the list.
            if (value is string)
            {
                // All spaces are removed before splitting, so the trailing "; " from Convert
                // leaves an empty last part, which is skipped.
                List<string> list = ((string)value).Replace(" ","").Split(';').ToList();

                foreach (string contact in list)
                {
                    string mail = contact.Trim();

                    if (mail.Length > 0)
                    {
                        // An address found in the address book uses that contact; any other
                        // address becomes a new contact holding only the address.
                        if (UserData.AdressBook.GetContactForEMail(mail) != null)
                        {
                            retValue.Add(UserData.AdressBook.GetContactForEMail(mail));
                        }
                        else
                        {
                            retValue.Add(new Contact(null,string.Empty,string.Empty,mail,string.Empty));
                        }
                    }
                }
            }

            return retValue;
        }

        #endregion
    }
}
