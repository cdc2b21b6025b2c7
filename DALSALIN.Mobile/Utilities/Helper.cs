/*
 * Gathers app-wide helpers behind IHelper: validation rules for ValidatableObject fields,
 * Newtonsoft JSON round trips, a hashed transaction ID, and name, address, phone, money and
 * due-status text. It also reads a JWT claim, locates cached statement PDFs through IFileHelper,
 * handles sign-out navigation and captures GPS. Services come from App.Locator. Several methods
 * catch every exception, report it to App.Telemetry and return a fallback such as null, false or
 * the input. GenerateStatementTokenDirectoryName builds the name that GetPDFFullPath and
 * IsStatmementExistsInLocal take.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Validations;
using DALSALIN.Mobile.Validations.Common;
using DALSALIN.Mobile.Validations.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Utilities
{
    public class Helper : IHelper
    {
        public void AddIsNullOrEmptyRule(ValidatableObject<string> sourcefieldToBeValidated, ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
                fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        /// <summary>
        /// Each Add*Rule helper adds one new rule object to the field's Validations. The rule
        /// carries the failure message and any pattern, text or length limits passed in.
        /// </summary>
        public void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = validationMessage });
        }

        public void AddRegexPatternMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string regexPatternToBeMatched)
        {
            fieldToBeValidated.Validations.Add(new RegexPatternMatchRule<string> { ValidationMessage = validationMessage, RegexPatternTobeMatched = regexPatternToBeMatched});
        }

        public void AddTextMatchRule(ValidatableObject<string> fieldToBeValidated, string validationMessage, string text2Match)
        {
            fieldToBeValidated.Validations.Add(new TextMatchRule<string> { ValidationMessage = validationMessage, TextTobeMatched = text2Match });
        }

        public void AddRangeValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage)
        {
            fieldTobeValidated.Validations.Add(new RangeValidationRule<T> { MinimumLength = minimumLength, MaxLength = maximumLength, ValidationMessage = validationMessage });
        }

        public void AddRangeValidationWithTrimRule<T>(ValidatableObject<T> fieldTobeValidated, int minimumLength, int maximumLength, string validationMessage)
        {
            fieldTobeValidated.Validations.Add(new RangeValidationRuleWithTrim<T> { MinimumLength = minimumLength, MaxLength = maximumLength, ValidationMessage = validationMessage });
        }

        public void AddFormattedPhoneNumberValidationRule<T>(ValidatableObject<T> fieldTobeValidated, int length, string validationMessage)
        {
            fieldTobeValidated.Validations.Add(new PhoneNumberValidatonRule<T> { PhoneNumberLength = length, ValidationMessage = validationMessage });
        }

        /// <summary>
        /// Both JSON helpers use JsonConvert with default settings, so Desearilize&lt;T&gt; can
        /// read back SearilizeData output of the same type.
        /// </summary>
        public string SearilizeData(object tobeSearilizedObject)
        {
            return JsonConvert.SerializeObject(tobeSearilizedObject);
        }

        public T Desearilize<T>(string tobeDesearilizedJson)
        {
            return JsonConvert.DeserializeObject<T>(tobeDesearilizedJson);
        }

        public string GenerateTransactionID(string sessionId, string appOs, string appVersion)
        {
            //Transaction Id is the base64 encoded SHA256 hash of the piped string {Session_Id}|{App_OS}|{App_Version}
            var toConvert = $"{sessionId}|{appOs}|{appVersion}";
            // The hash is deterministic, so the same session, OS and version always give the same
            // ID. SHA-256 yields 32 bytes, which Base64 renders as 44 characters. For example,
            // "abc", "IOS" and "1.0" hash the UTF-8 bytes of "abc|IOS|1.0".
            var inArray = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(toConvert));
            return Convert.ToBase64String(inArray);
        }

        public string GetOSType()
        {
            var osType = string.Empty;
            // Only iOS and Android are mapped, to "IOS" and "Android"; any other platform gets an
            // empty string.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    osType = "IOS";
                    break;
                case Device.Android:
                    osType = "Android";
                    break;
            }
            return osType;
        }

        public async Task OpenUrlAsync(string url)
        {
            try
            {
                // A malformed or relative URL makes the Uri constructor throw. The catch then logs
                // it and shows the OpenUrlMessage alert instead of passing the exception to the
                // caller.
                await Launcher.OpenAsync(new Uri(url));
            }
            catch(Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(OpenUrlAsync));
                await App.Locator.DialogService.ShowMessage(Resx.AppResources.OpenUrlMessage, Constants.AlertTitle);
            }
        }

        public string GenerateStatementTokenDirectoryName(BillViewType billViewType, string statementToken)
        {
            string statmentTokenDirectoryName = string.Empty;
            // Only HistoryBillInsertView gets the _BillInsert suffix; every other view type uses
            // _ViewBill. Token "T1" therefore maps to "T1_BillInsert" or "T1_ViewBill", which
            // keeps the two views' PDFs in separate directories.
            if (billViewType == BillViewType.HistoryBillInsertView)
            {
                statmentTokenDirectoryName = $"{statementToken}_BillInsert";
            }
            else
            {
                statmentTokenDirectoryName = $"{statementToken}_ViewBill";
            }

            return statmentTokenDirectoryName;
        }

        public string GetPDFFullPath(string statmentTokenDirectoryName)
        {
            return App.Locator.DependencyService.Get<IFileHelper>().GetStatementsPath(statmentTokenDirectoryName, Resx.AppResources.StatementPdfName);
        }

        public bool IsStatmementExistsInLocal(string statmentTokenDirectoryName)
        {
            var directoryAvailable = App.Locator.DependencyService.Get<IFileHelper>().IsStatementTokenDirectoryExists(statmentTokenDirectoryName);
            // Because && short-circuits, File.Exists runs only when the directory was found.
            var fileExists = directoryAvailable && File.Exists(GetPDFFullPath(statmentTokenDirectoryName));

            return directoryAvailable && fileExists;
        }

        public void DeleteAllStatements()
        {
            App.Locator.DependencyService.Get<IFileHelper>().DeleteStatementDirectory();
        }

        /// <summary>
        /// Wraps the single number in a one-item list, with phonetype as its LocationCode, and
        /// returns the service's result. Any exception is logged and reported as false.
        /// </summary>
        public async Task<bool> UpdateCreateAccountPhoneNumber(string phoneNumber, string phonetype, string authToken)
        {
            try
            {
                var phoneNumbers = new List<LegacyPhoneNumberInfo>
                {
                    new LegacyPhoneNumberInfo
                    {
                        Number = phoneNumber,
                        LocationCode = phonetype
                    }
                };

                return await App.Locator.CustomerService.UpdatePhoneNumbersAsync(phoneNumbers, authToken);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(UpdateCreateAccountPhoneNumber));
            }
            return false;
        }

        public string GetFormattedFullName(string unformattedFullName)
        {
            try
            {
                var formattedFullName = string.Empty;

                // Only the first three space-separated words are kept, each lower-cased and then
                // capitalised, so "JOHN PAUL VAN DYKE" becomes "John Paul Van". Doubled spaces
                // yield empty words that pass through unchanged, so "JOHN  DOE" becomes "John
                // Doe". A null name throws, is logged and comes back as null.
                var split = unformattedFullName.Split(' ');
                if(split.Length >= 1)
                {
                    formattedFullName = ToFirstLetterToUpperCase(split[0].ToLower());
                }
                if (split.Length > 1)
                {
                    formattedFullName += $"{ " " }{ ToFirstLetterToUpperCase(split[1].ToLower()) }";
                }
                if (split.Length > 2)
                {
                    formattedFullName += $"{ " " }{ ToFirstLetterToUpperCase(split[2].ToLower()) }";
                }

                return formattedFullName;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(GetFormattedFullName));
            }
            return unformattedFullName;
        }

        /// <summary>
        /// Upper-cases just the first character, using the current culture, and leaves the rest as
        /// is; this is why GetFormattedFullName lower-cases each word first. Null and empty input
        /// return unchanged.
        /// </summary>
        public string ToFirstLetterToUpperCase(string stringToBeFormatted)
        {
            if (string.IsNullOrEmpty(stringToBeFormatted))
                return stringToBeFormatted;

            char[] charcters = stringToBeFormatted.ToCharArray();
            charcters[0] = char.ToUpper(charcters[0]);

            return new string(charcters);
        }

        public string GetTodayDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public string GetBPId(string jwtTokenString)
        {
            try
            {
                if (string.IsNullOrEmpty(jwtTokenString))
                {
                    return null;
                }

                // Returns the value of the first custom:bp claim. An empty token returns null
                // directly. An unparsable token, one that isn't a JwtSecurityToken, or one lacking
                // that claim throws inside the try, is logged, and also yields null.
                var jwtToken = new JwtSecurityTokenHandler().ReadToken(jwtTokenString) as JwtSecurityToken;

                var bpIdCalim = jwtToken.Claims.ToList().Where
                                                (q => q.Type == "custom:bp").FirstOrDefault();

                return bpIdCalim.Value;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), nameof(GetBPId));
            }

            return null;
        }

        public string GetFormattedAddrress(AddressInfo addressInfo)
        {
            string[] addressItems = new string[] { addressInfo.line_1?.Trim(), addressInfo.line_2?.Trim(), addressInfo.city?.Trim(), addressInfo.state?.Trim(), addressInfo.country?.Trim(), addressInfo.postal_code?.Trim() };
            return string.Join(", ", addressItems.Where(s => !string.IsNullOrEmpty(s) || !string.IsNullOrWhiteSpace(s)));
        }

        public async Task PerformSignoutAsync(string currentPageKey)
        {
            var signOutDestinationPage = "LandingPage";

            // The cast is outside the try, so an App.Locator.Navigation that is not a
            // NavigationService throws to the caller.
            var navService = (NavigationService)App.Locator.Navigation;

            try
            {
                // Logs out first. If LandingPage is already the stack's root, the method just pops
                // to it. Otherwise it clears the stack, resets the root and pushes LandingPage,
                // and only then removes the current page. On failure it still tries LandingPage
                // before logging, and an exception from that attempt propagates.
                App.Locator.AuthenticationService.LogOut();

                var firstPageInCurrentPageStack = navService.NavigationPage.Navigation.NavigationStack.ElementAtOrDefault(0);

                if (firstPageInCurrentPageStack != null && firstPageInCurrentPageStack.GetType() == navService.GetTypeFromKey(signOutDestinationPage))
                {
                    await navService.NavigationPage.Navigation.PopToRootAsync();
                    return;
                }

                navService.ClearStackWhileSignoutForRememberMeFlow();
                navService.UpdateRootPageForLogOut();
                await navService.NavigateToAsync(signOutDestinationPage);
                navService.RemovePageFromStackBasedOnPageKey(currentPageKey);
               
            }
            catch (Exception ex)
            {
                await navService.NavigateToAsync(signOutDestinationPage);
                App.Telemetry.Error(ex, GetType(), nameof(PerformSignoutAsync));
            }
        }

        public async Task PerformSignoutAsync(string currentPageKey, string destinationPageKey)
        {
            var navService = (NavigationService)App.Locator.Navigation;

            // Unlike the other overload, this one has no pop-to-root shortcut, and it removes the
            // current page before navigating. A blank destination falls back to LandingPage.
            if (string.IsNullOrWhiteSpace(destinationPageKey))
            {
                destinationPageKey = "LandingPage";
            }

            try
            {
                App.Locator.AuthenticationService.LogOut();
                navService.ClearStackWhileSignoutForRememberMeFlow();
                navService.UpdateRootPageForLogOut();
                navService.RemovePageFromStackBasedOnPageKey(currentPageKey);
                await navService.NavigateToAsync(destinationPageKey);

                await Task.FromResult(0);
            }
            catch (Exception ex)
            {
                await navService.NavigateToAsync(destinationPageKey);
                App.Telemetry.Error(ex, GetType(), nameof(PerformSignoutAsync));
            }
        }

        public string GetFormattedWarmFundAmount(double warmFundAmount)
        {
            try
            {
                // Places the sign before the dollar symbol and shows two decimals: -12.5 gives
                // "-$12.50" and 3 gives "$3.00". The decimal separator follows the current
                // culture. Any exception is discarded and yields an empty string.
                var formattedString = "{0}${1}";

                string sign = warmFundAmount >= 0 ? "" : "-";

                var absoluteValue = Math.Abs(warmFundAmount);

                return string.Format(formattedString, sign, absoluteValue.ToString("0.00"));
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        public string FormatURlWithHttps(string unformattedUrl)
        {
            var formattedSearchUrl = unformattedUrl;

            if (!formattedSearchUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && !formattedSearchUrl.Contains("://"))
            {
                formattedSearchUrl = "https://" + formattedSearchUrl;
            }

            return formattedSearchUrl;
        }

        public string GetFormattedPhoneNumber(string phoneNumber)
        {
            var numberWithNoDashes = RegexPatternChecker.GetDigitsFromString(phoneNumber);
            // Formats from the digits alone. Up to 3 digits stay bare, and 4 to 7 digits give
            // "555-1234". 8 to 10 digits give "(555) 123-4567", or "(555) 123-45" for 8 digits.
            // Past 10 digits only the first ten are kept, so "55512345678" gives "(555) 123-4567".
            if (string.IsNullOrEmpty(numberWithNoDashes) || numberWithNoDashes.Length <= 3)
                return numberWithNoDashes;
            else if (numberWithNoDashes.Length <= 7)
                return numberWithNoDashes.Substring(0, 3) + "-" + numberWithNoDashes.Substring(3);
            else if (numberWithNoDashes.Length > 7 && numberWithNoDashes.Length <= 10)
                return "(" + numberWithNoDashes.Substring(0, 3) + ") " + numberWithNoDashes.Substring(3, 3) + "-" + numberWithNoDashes.Substring(6);
            else
                return "(" + numberWithNoDashes.Substring(0, 3) + ") " + numberWithNoDashes.Substring(3, 3) + "-" + numberWithNoDashes.Substring(6, 4);
        }

        public async Task SetGpsPosition()
        {
            try
            {
                // Tries the cached last-known fix first. Only when there is none does it request a
                // fresh medium-accuracy fix, waiting up to 25 seconds. If both are null,
                // App.DeviceLatitude and App.DeviceLongitude keep their previous values.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location == null)
                {
                    var request = new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Medium,
                        Timeout = TimeSpan.FromSeconds(25)
                    };

                    location = await Geolocation.GetLocationAsync(request);
                }

                if (location == null)
                    return;

                App.DeviceLatitude = location.Latitude;
                App.DeviceLongitude = location.Longitude;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                App.Telemetry.Error(fnsEx, GetType(), nameof(SetGpsPosition));
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                App.Telemetry.Error(fneEx, GetType(), nameof(SetGpsPosition));
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                App.Telemetry.Error(pEx, GetType(), nameof(SetGpsPosition));
            }
            catch (Exception ex)
            {
                // Unable to get location
                App.Telemetry.Error(ex, GetType(), nameof(SetGpsPosition));
            }
        }

        public string GetDueStatusString(DateTime dateTime, double payAmount, bool isAccountClosed)
        {
            // A date exactly equal to DateTime.MinValue, time included, counts as no date. Amounts
            // use default double formatting, so 25.5 shows as "$25.5". The result joins date,
            // amount and balance text with single spaces and skips empty parts.
            bool isDateNonEmpty = !DateTime.Equals(dateTime, new DateTime(1, 1, 1)); 
            var formattedDueStatus = isDateNonEmpty ? dateTime.ToString("MM/dd/yyyy") : string.Empty;

            string balanceDueType;
            string formattedPayAmount = "$" + payAmount.ToString();

            if(payAmount < 0)
            {
                // A credit hides the date and shows "-$" plus the magnitude, so -10 gives "-$10"
                // followed by the CreditAmount text.
                balanceDueType = Resx.AppResources.CreditAmount;
                formattedDueStatus = string.Empty;
                formattedPayAmount = "-$" + (-payAmount).ToString();
            }
            else if(payAmount == 0)
            {
                // A zero balance has no balance text. For a closed account the date and amount are
                // dropped too, which leaves an empty result.
                balanceDueType = string.Empty;
                formattedDueStatus = isAccountClosed ? string.Empty : formattedDueStatus;
                formattedPayAmount = isAccountClosed ? string.Empty : formattedPayAmount;
            }
            else
            {
                if(isDateNonEmpty)
                {
                    // GetLaterDate returns the current time on a tie, so a due date at or after
                    // this moment reads as DueAmount and an earlier one as PastDueAmount. Time of
                    // day counts in this comparison.
                    balanceDueType = DateTime.Now.GetLaterDate(dateTime) == dateTime 
                                        ? Resx.AppResources.DueAmount
                                        : Resx.AppResources.PastDueAmount;
                }
                else
                {
                    // A positive balance with no due date shows only the DueAmount text, without
                    // the amount.
                    formattedDueStatus = string.Empty;
                    formattedPayAmount = string.Empty;
                    balanceDueType = Resx.AppResources.DueAmount;
                }
            }

            var result = (formattedDueStatus != string.Empty ? (formattedDueStatus + " ") : string.Empty) + (formattedPayAmount != string.Empty ? (formattedPayAmount + " ") : string.Empty) + balanceDueType; 
            return result;
        }

        public string GetBalanceTitleString(double payAmount)
        {
            // Only a positive amount gets CurBalanceText; zero and credits get AccountBalance.
            return (payAmount > 0) ? Resx.AppResources.CurBalanceText : Resx.AppResources.AccountBalance;
        }
    }
}
