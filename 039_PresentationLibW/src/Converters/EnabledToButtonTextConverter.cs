/*
 * Turns a boolean binding value into localized button text: false gives the not-available string
 * and true gives the backup-now string. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DorbeVex.Common;
using Resources = PresentationLibW.Properties.Resources;

namespace PresentationLibW.Converters
{
    public class EnabledToButtonTextConverter : IValueConverter

    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so null throws NullReferenceException and a non-bool
            // value throws InvalidCastException.
            return !(bool)value ? Resources.EnabledToButtonTextConverter_Convert_Not_Available : Resources.EnabledToButtonTextConverter_Convert_Backup_Now;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
