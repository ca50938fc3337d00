/*
 * Maps an e-mail account type to a visibility: only IMAP gives Visible, and every other type gives
 * Hidden, which still keeps the control's layout space.
 */
using System;
using System.Windows.Data;
using System.Windows;
using PrivaTix.Common.Helper;

namespace PrivaTix.Configuration.Converter
{
    public class EMailAccountTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing the value's text accepts the enum value itself or its name as a string; a
            // null value or an unknown name throws.
            EMailAccountType type = (EMailAccountType)Enum.Parse(typeof(EMailAccountType), value.ToString());
            return (type == EMailAccountType.IMAP) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Gives no value back, so the visibility is never mapped to an account type.
            return null;
        }
    }
}
