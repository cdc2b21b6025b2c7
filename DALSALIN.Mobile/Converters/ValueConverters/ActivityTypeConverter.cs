using DALSALIN.Mobile.Utilities;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    /// <summary>
    /// Gives the account-history icon for an activity Type ("Bills" or "Payments"); other types
    /// get no icon.
    /// </summary>
    public class ActivityTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case "Bills":
                    return Constants.BillingIcon;
                case "Payments":
                    return Constants.PaymentIcon;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
