/*
 * Returns the first password validation message that is not one of three fixed rule messages,
 * reading the password Entry passed as the parameter. While the text is under 8 characters, the
 * range message from Constants is also skipped. PasswordRangeErrorToColorConverter uses the same
 * threshold and constant.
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
    public class PasswordNonDisplayedErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var errorMessages = value as List<string>;
            var entryView = parameter as Entry;
            // A null Entry or null text makes this lifted comparison false, so the else branch
            // runs.
            if (entryView?.Text?.Length < 8)
            {
                if (errorMessages == null) { return null; }
                return errorMessages.FirstOrDefault(q => q != "At least one letter is required"
                                              && q != "At least one number is required"
                                              && q != "Password must be at least 8 characters long."
                                              && q != Constants.PasswordRangeValidationErrorMessage);
            }
            else
            {
                if (errorMessages == null) { return null; }
                // With text "abcdefghij" and messages ["At least one number is required", range
                // message], the range message is returned; under 8 characters it would be skipped.
                return errorMessages.FirstOrDefault(q => q != "At least one letter is required"
                                              && q != "At least one number is required"
                                              && q != "Password must be at least 8 characters long.");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ExtendedNotImplementedException($"{nameof(ConvertBack)} method not implmented in class: {nameof(PasswordNonDisplayedErrorConverter).ToString()}, targetType is: {targetType} and parameter is: {parameter}");
        }
    }
}
