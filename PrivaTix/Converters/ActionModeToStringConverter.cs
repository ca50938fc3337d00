/*
 * Converts an ActionMode value to the text "Edit" or "Delete" for display, and converts that text
 * back to the enum.
 */
using PrivaTix.ViewModel;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrivaTix.Converters
{
    public class ActionModeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Going through ToString and Enum.Parse accepts either the enum value or its name as a
            // string; a null value throws, and so does a name that isn't defined.
            ActionMode type = (ActionMode)Enum.Parse(typeof(ActionMode), value.ToString());
            string sValue = string.Empty;

            // Any value other than Edit or Delete falls through and returns the empty string.
            switch (type)
            {
                case ActionMode.Edit:
                    sValue = "Edit";
                    break;
                case ActionMode.Delete:
                    sValue = "Delete";
                    break;                
            }

            return sValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sValue = value.ToString();
            ActionMode type;

            switch (sValue)
            {
                case "Edit":
                    type = ActionMode.Edit;
                    break;
                case "Delete":
                    type = ActionMode.Delete;
                    break;
                // Any text that isn't exactly "Edit" or "Delete", matched case-sensitively,
                // becomes Edit.
                default:
                    type = ActionMode.Edit;
                    break;
            }

            return type;
        }
    }
}
