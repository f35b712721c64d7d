/*
 * Chooses a brush resource from how full an account's storage is, as a percentage of used space
 * over account size. A null or non-Account value gets the green brush. ConvertBack is not
 * supported and throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace PresentationLibW.Converters
{
    public class UsedSpaceToForegroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var account = value as Account;

            if (account == null) return Application.Current.Resources["LightGreenBrush"];

            // Multiplying before dividing keeps precision. For example, 90 used of 100 gives 90,
            // which is orange.
            var percentage = ((account.UsedSpace*100)/account.AccountSize);

            // Below 85 is green, 85 up to under 100 is orange, and 100 or more is red.
            if (percentage < 100)
            {
                if (percentage < 85)
                {
                    return Application.Current.Resources["LightGreenBrush"];
                }

                return Application.Current.Resources["DarkOrangeBrush"];
            }
            return Application.Current.Resources["DarkRedBrush"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
