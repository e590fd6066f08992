using System;
using System.Windows.Data;

namespace PrintScanHub.Common
{
    public class ExpanderToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value equality via Equals: a boxed value or a separately created equal string
            // compares true.
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Checked returns the parameter, unchecked returns null, so only the expander whose
            // parameter matches holds the bound value.
            if (System.Convert.ToBoolean(value))
                return parameter;
            return null;
        }
    }
}
