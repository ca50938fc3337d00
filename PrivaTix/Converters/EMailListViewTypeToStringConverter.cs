/*
 * Converts an EMailListViewType to the matching word ("Deleted", "Draft", "Received", "Sent") and
 * back, so bindings can show and select the type of an e-mail list by name.
 */
using PrivaTix.Common.Helper;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrivaTix.Converters
{
    public class EMailListViewTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Enum.Parse on the ToString text works both for an enum value and for its name. It is
            // case-sensitive by default, so "sent" throws, as does a null value.
            EMailListViewType type = (EMailListViewType)Enum.Parse(typeof(EMailListViewType), value.ToString());
            string sValue = string.Empty;

            // A value not covered by the four cases returns the empty string.
            switch (type)
            {
                case EMailListViewType.Deleted:
                    sValue = "Deleted";
                    break;
                case EMailListViewType.Draft:
                    sValue = "Draft";
                    break;
                case EMailListViewType.Received:
                    sValue = "Received";
                    break;
                case EMailListViewType.Sent:
                    sValue = "Sent";
                    break;
            }

            return sValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sValue = value.ToString();
            // Received is the fallback, so text matching none of the cases, for example "sent" in
            // lower case, converts to Received.
            EMailListViewType type = EMailListViewType.Received;

            switch (sValue)
            {
                case "Deleted":
                    type = EMailListViewType.Deleted;
                    break;
                case "Draft":
                    type = EMailListViewType.Draft;
                    break;
                case "Received":
                    type = EMailListViewType.Received;
                    break;
                case "Sent":
                    type = EMailListViewType.Sent;
                    break;
            }

            return type;
        }
    }
}
