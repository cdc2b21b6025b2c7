/*
 * Returns the first user name validation message other than "At least 6 characters are required",
 * reading the Entry passed as the parameter. While its text is under 6 characters, the range
 * message from Constants is skipped too. A null list yields null, and the threshold of 6 matches
 * UserNameRangeErrorToColorConverter.
 */
using DALSALIN.Mobile.Exceptions;
using DALSALIN.Mobile.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Converters.ValueConverters
{
    public class UserNameNonDisplayedErrorCoverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var errorMessages = value as List<string>;
            var entryView = parameter as Entry;
            // A null Entry or null text makes this comparison false and takes the else branch,
            // where the range message can be returned.
            if (entryView?.Text?.Length < 6)
            {
                if (errorMessages == null) { return null; }
                return errorMessages.FirstOrDefault(q => q != "At least 6 characters are required"
                                              && q != Constants.UserNameRangeValidationErrorMessage);
            }
            else
            {
                if (errorMessages == null) { return null; }
                return errorMessages.FirstOrDefault(q => q != "At least 6 characters are required");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ExtendedNotImplementedException($"{nameof(ConvertBack)} method not implmented in class: {nameof(Constants.UserNameRangeValidationErrorMessage).ToString()}, targetType is: {targetType} and parameter is: {parameter}");
        }
    }
}
