using System;
using System.Globalization;
using System.Windows.Data;

namespace PresentationLibW.Converters
{
    /// <summary>
    /// The "InverseBool" resource of UltraSafeMaxPassphraseWindow: true gives false and false gives true,
    /// so a control is enabled while its view model is not busy.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
