/*
 * Inverts a boolean in both directions, so a binding can show the opposite of a flag and write the
 * opposite back. A null or non-boolean value makes the cast throw.
 */
using System;
using System.Windows.Data;

namespace PrivaTix.Configuration.Converter
{
    public class BooleanNegateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion
    }
}
