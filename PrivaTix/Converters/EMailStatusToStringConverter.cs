/*
 * Translates EMailState values to their English names for display, and those names back to states
 * for binding. Each direction is a switch over the five states Deleted, Draft, Read, Sent and
 * Unread.
 */
using System;
using System.Windows.Data;
using PrivaTix.Common.Helper;

namespace PrivaTix.Converters
{
    /// <summary>
    /// A converter class for converting the email status enum to its string representation and back
    /// </summary>
    public class EMailStatusToStringConverter :IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is turned into text and parsed by name, so either an enum value or its
            // name works. A name that EMailState does not define makes Enum.Parse throw. A numeric
            // string parses even when no member has that value, then falls to default and gives an
            // empty string.
            EMailState eMailState = (EMailState)Enum.Parse(typeof(EMailState), value.ToString());
            string retValue = string.Empty;
            switch (eMailState)
            {
                case EMailState.Deleted:
                    retValue = "Deleted";
                    break;
                case EMailState.Draft:
                    retValue = "Draft";
                    break;
                case EMailState.Read:
                    retValue = "Read";
                    break;
                case EMailState.Sent:
                    retValue = "Sent";
                    break;
                case EMailState.Unread:
                    retValue = "Unread";
                    break;
                default:
                    break;
            }
            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringValue = value.ToString();
            EMailState retValue = EMailState.Unread;
            // Matching is exact and case-sensitive, so any other text, such as "read", returns
            // Unread.
            switch (stringValue)
            {
                case "Deleted":
                    retValue = EMailState.Deleted;
                    break;
                case "Draft":
                    retValue = EMailState.Draft;
                    break;
                case "Read":
                    retValue = EMailState.Read;
                    break;
                case "Sent":
                    retValue = EMailState.Sent;
                    break;
                case "Unread":
                    retValue = EMailState.Unread;
                    break;
                default:
                    break;
            }
            return retValue;
        }

        #endregion
    }
}
