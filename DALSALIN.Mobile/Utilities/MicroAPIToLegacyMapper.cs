/*
 * Converts responses from the newer service APIs into the older model types the rest of the app
 * consumes, using a set of static Map overloads chosen by argument type. Each overload builds new
 * target objects and copies or reshapes fields from one response, with no state shared between
 * calls. Two helpers support them: TranslateMicroAPIsAddressToLegacyAddress flattens a structured
 * address into one comma-separated string for usage points and accounts, and MapMeterType turns a
 * service type string into an integer meter type. The security question and bill pay overloads
 * catch failures and return an empty or partly filled object, while the others let exceptions from
 * null or malformed input reach the caller.
 */
using System;
using System.Collections.Generic;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.UserPreference;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;
using DALSALIN.Mobile.Services.DTO.Response;

namespace DALSALIN.Mobile.Utilities
{
    public static class MicroAPIToLegacyMapper
    {
        /// <summary>
        /// Produces one usage point per device location, in input order. ForEach is called on the
        /// list directly, so it must be non-null; an empty list gives an empty result.
        /// </summary>
        public static List<Models.LegacyUsagePoint> Map(List<DeviceLocation> deviceLocations)
        {
            var usagepoints = new List<Models.LegacyUsagePoint>();
            deviceLocations.ForEach((DeviceLocation q) =>
            {
                // Connected is the inverse of the disconnected indicator, the address is flattened
                // to a single string, and the service type becomes the integer meter type.
                usagepoints.Add(new Models.LegacyUsagePoint()
                {
                    Id = Convert.ToString(q.deviceLocationId),
                    MeterId = q.meterId,
                    CompleteAddress = TranslateMicroAPIsAddressToLegacyAddress(q.serviceAddress),
                    MeterType = MapMeterType(q.serviceType),
                    Connected = !q.disconnectedIndicator
                });
            });
            return usagepoints;
        }

        /// <summary>
        /// Numbers questions by their position, so the first gets Id 0, the second 1, and so on,
        /// and each description comes from the question's value. Any exception, such as a null
        /// question list, is logged to telemetry and produces a new response with no questions
        /// assigned.
        /// </summary>
        public static SecurityQuestionsLegacyResponse Map(SecurityQuestionsResponse securityQuestionsInfo)
        {
            try
            {
                var securityQuestionsObj = new List<Models.CreateAccountLegacySecurityQuestionInfo>();
                int index = 0;
                securityQuestionsInfo.securityQuestions.ForEach(
                   (Models.CreateAccountSecurityQuestionInfo q) =>
                   {
                       securityQuestionsObj.Add(
                       new CreateAccountLegacySecurityQuestionInfo()
                       {
                           Id = index++,
                           Description = q.value
                       }
                   );
                   }

                 );
                var securityQuestionLegacyResponse = new SecurityQuestionsLegacyResponse()
                {
                    SecurityQuestions = securityQuestionsObj
                };
                return securityQuestionLegacyResponse;
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, typeof(MicroAPIToLegacyMapper), "Map");
                return new SecurityQuestionsLegacyResponse();
            }
        }

        /// <summary>
        /// Returns a BillPay even when the response is null, in which case it holds only default
        /// values. The account number comes from the caller, not from the response.
        /// </summary>
        public static BillPay Map(string accountNumber, BillPayMicro response)
        {
            BillPay billPay = new BillPay();

            if (response != null)
            {
                // If an exception occurs partway through, the object is still returned with only
                // the fields assigned before it.
                try
                {
                    billPay.AccountNumber = accountNumber;
                    if (response.AmountDue != null)
                    {
                        double num;
                        // The amount arrives as text and is parsed with the current culture. For
                        // example, "123.45" gives 123.45 and an unparsable value such as "abc"
                        // gives 0. A null amount leaves AmountDue at its default.
                        if (double.TryParse(response.AmountDue, out num))
                        {
                            billPay.AmountDue = num;
                        }
                        else
                        {
                            billPay.AmountDue = 0;
                        }
                    }
                    billPay.BillMatrixUrl = response.PostURL;
                    if (response.DueDate != null)
                    {
                        billPay.DateDue = Convert.ToString(response.DueDate);
                    }

                    billPay.ClientID = response.ClientId;

                    billPay.EmailAddress = response.EmailAddress;
                    billPay.FeeIndicator = response.PaymentChannel;
                    billPay.Eligible = response.Eligible;
                    billPay.IneligibleReason = response.IneligibleReason;
                }
                catch
                {
                }
            }
            return billPay;
        }

        /// <summary>
        /// Copies the structured mailing address into the legacy address fields and converts each
        /// phone entry. The response, its MailingAddress and its Phones must all be non-null, and
        /// each phone's type must be non-null because it is upper-cased.
        /// </summary>
        public static ProfileInfo Map(ProfileInfoMicro response)
        {
            DALSALIN.Mobile.Models.ProfileInfo profileInfo = new DALSALIN.Mobile.Models.ProfileInfo();
            profileInfo.CustomerName = response.CustomerName;
            profileInfo.EmailAddress = response.EmailAddress;
            profileInfo.MailingAddress = new DALSALIN.Mobile.Models.LegacyAddressInfo();
            profileInfo.MailingAddress.Line1 = response.MailingAddress.line_1;
            profileInfo.MailingAddress.Line2 = response.MailingAddress.line_2;
            profileInfo.MailingAddress.City = response.MailingAddress.city;
            profileInfo.MailingAddress.StateOrProvinceCode = response.MailingAddress.state;
            profileInfo.MailingAddress.CountryCd = response.MailingAddress.country;
            profileInfo.MailingAddress.ZipOrPostalCode = response.MailingAddress.postal_code;
            List<LegacyPhoneNumberInfo> phoneNumberList = new List<LegacyPhoneNumberInfo>();
            foreach (PhoneNumberInfo phone in response.Phones)
            {
                // LocationCode is the upper-cased type while Type keeps the original casing, and a
                // number of "0" becomes empty. For example, type "home" with number "0" gives
                // LocationCode "HOME" and Number "".
                phoneNumberList.Add(new LegacyPhoneNumberInfo()
                {
                    Extension = phone.extension,
                    LocationCode = phone.type.ToUpper(),
                    Number = phone.number == "0" ? "" : phone.number,
                    Type = phone.type
                });
            }
            profileInfo.PhoneNumbers = phoneNumberList;
            profileInfo.FraudCheck = response.FraudCheck;
            profileInfo.FirstName = response.FirstName;
            profileInfo.LastName = response.LastName;
            profileInfo.MiddleName = response.MiddleName;
            profileInfo.OrganizationName = response.OrganizationName;
            return profileInfo;
        }

        /// <summary>
        /// Copies each statement in order, turning the document id into a string token.
        /// StatementImageAvail is always false in the result.
        /// </summary>
        public static List<Statement> Map(List<StatementMS> lstStatementHistory)
        {
            List<Statement> lstStatement = new List<Statement>();

            lstStatementHistory.ForEach(s =>
            {
                Statement stmt = new Statement();
                stmt.AmountDue = s.statementAmount;
                stmt.StatementDate = s.statementDate;
                stmt.StatementToken = Convert.ToString(s.statementDocumentId);
                stmt.StatementImageAvail = false;
                stmt.DueDate = s.dueDate;

                lstStatement.Add(stmt);
            });

            return lstStatement;
        }

        public static List<Payment> Map(List<PaymentMS> lstPaymentHistory)
        {
            List<Payment> lstPayment = new List<Payment>();

            lstPaymentHistory.ForEach(p =>
            {
                Payment payment = new Payment();
                // Amounts are made non-negative, so -50.00 and 50.00 both map to 50.00, and the
                // payment method becomes the description.
                payment.Amount = Math.Abs(p.amount);
                payment.DateApplied = p.postingDate;
                payment.Description = p.paymentMethod;
                lstPayment.Add(payment);
            });

            return lstPayment;
        }

        public static AccountsResponse Map(AccountMicroResponse accountMicroResponses)
        {
            var accountResponse = new AccountsResponse();

            var accountInfos = new List<AccountInfo>();

            // Notification holds the number of accounts in the response, for example 3 for three
            // accounts.
            accountResponse.Notification = accountMicroResponses.accounts.Count;
            accountMicroResponses.accounts.ForEach(a =>
            {
                var accountInfo = new AccountInfo();

                accountInfo.AccountNumber = Convert.ToString(a.ContractAccountId);
                accountInfo.ServiceAddress = TranslateMicroAPIsAddressToLegacyAddress(a.ServiceAddress);
                // Keeps the structured address alongside the flattened string stored in
                // ServiceAddress.
                accountInfo.unFormattedAddress = a.ServiceAddress;
                accountInfo.HasCarbon = a.HasCarbon;
                accountInfo.HasSolar = a.HasSolar;
                accountInfo.HasGreenPower = a.HasGreenPower;
                // Bankruptcy and security hash are fixed to false and empty here, whatever the
                // response contains.
                accountInfo.BankruptcyIndicator = false;
                accountInfo.SecurityHash = string.Empty;
                // Convert.ToDateTime gives DateTime.MinValue for a null string and throws on an
                // unparsable one.
                accountInfo.StartDate = Convert.ToDateTime(a.StartDate);
                accountInfo.StopDate = Convert.ToDateTime(a.StopDate);
                accountInfo.MailingAddressUnFormatted = a.MailingAddress;
                // Only an exactly empty due date is skipped; any other value goes through
                // Convert.ToDateTime in the same way as the start and stop dates.
                if (a.DueDate != string.Empty)
                {
                    accountInfo.DueDate = Convert.ToDateTime(a.DueDate);
                }
                accountInfo.PayAmount = a.AmountDue;
                accountInfo.numOfDaysClosed = a.NumOfDaysClosed;
                // Status must equal "Active" exactly, including case, so "active" or any other
                // value marks the account inactive.
                if (a.Status == "Active")
                {
                    accountInfo.IsAccountActive = true;
                }
                else
                {
                    accountInfo.IsAccountActive = false;
                }
                accountInfos.Add(accountInfo);
            });

            accountResponse.Accounts = accountInfos;

            return accountResponse;
        }

        /// <summary>
        /// Builds account details from the account response plus a last statement due date that the
        /// caller supplies separately.
        /// </summary>
        public static Models.AccountInfo Map(Models.Account.AccountInfoMicro accountInfoMicro, string lastStatementDueDate)
        {
            var accountInfo = new Models.AccountInfo();
            accountInfo.PayAmount = accountInfoMicro.AmountDue;
            accountInfo.PastDueAmount = accountInfoMicro.PastDueAmount;
            accountInfo.BankruptcyIndicator = accountInfoMicro.Bankruptcy;
            accountInfo.FeeIndicator = Convert.ToString(accountInfoMicro.FeeIndicator);
            accountInfo.DunningStatus = accountInfoMicro.DunningStatus;
            accountInfo.Ebill = accountInfoMicro.Ebill;
            accountInfo.billConsolidator = accountInfoMicro.billConsolidator;
            accountInfo.IsAutoPayEnabled = accountInfoMicro.IsAutoPayEnabled;
            DateTime dueDateAsDateTime;
            // A null or unparsable due date leaves DueDate unset instead of throwing.
            if (DateTime.TryParse(accountInfoMicro.DueDate, out dueDateAsDateTime))
            {
                accountInfo.DueDate = dueDateAsDateTime;
            }

            // Unlike the due date, a non-null value here goes through DateTime.Parse, so it must
            // be a parseable date string.
            if (lastStatementDueDate != null)
            {
                accountInfo.LastStatementDueDate = DateTime.Parse(lastStatementDueDate);
            }

            return accountInfo;
        }

        public static VerifyOutageAddressResponse Map(List<ServiceAddress> list)
        {
            var response = new VerifyOutageAddressResponse();
            var Addresses = new List<LegacyVerifyAddressInfo>();
            // A null list gives a response with an empty address list, not with null Addresses.
            if (list != null)
            {
                list.ForEach(q =>
                {
                    // Line1 is trimmed and so needs a non-null address. Line2 uses a
                    // null-conditional trim, so a missing second line stays null. State and
                    // country are not set.
                    Addresses.Add(new LegacyVerifyAddressInfo
                    {
                        Id = q.DeviceLocationId,
                        Address = new LegacyAddressInfo()
                        {
                            Line1 = q.Address.Trim(),
                            Line2 = q.Address2?.Trim(),
                            City = q.City,
                            ZipOrPostalCode = q.PostalCode
                        }
                    });
                });
            }

            response.Addresses = Addresses;

            return response;
        }

        /// <summary>
        /// Joins the non-empty parts, putting commas after the street lines and city and spaces
        /// before state, country and postal code. For example, line_1 "100 Main St", city
        /// "Springfield", state "IL" and postal_code "62701" give "100 Main St, Springfield, IL
        /// 62701". A null address returns null, an address with every part empty returns an empty
        /// string, and an empty line_1 makes the result begin with a space.
        /// </summary>
        public static string TranslateMicroAPIsAddressToLegacyAddress(AddressInfo address)
        {
            string addressLegacy = string.Empty;

            if (address == null)
                return null;

            if (!string.IsNullOrEmpty(address.line_1))
                addressLegacy += address.line_1 + ",";

            if (!string.IsNullOrEmpty(address.line_2))
                addressLegacy += " " + address.line_2 + ",";

            if (!string.IsNullOrEmpty(address.city))
                addressLegacy += " " + address.city + ",";

            if (!string.IsNullOrEmpty(address.state))
                addressLegacy += " " + address.state;

            if (!string.IsNullOrEmpty(address.country))
                addressLegacy += " " + address.country;

            if (!string.IsNullOrEmpty(address.postal_code))
                addressLegacy += " " + address.postal_code;

            return addressLegacy;
        }

        /// <summary>
        /// Parses the service type into ServiceType ignoring case, so "e" matches E, and falls back
        /// to None when it does not parse. The enum's integer value is returned as the meter type.
        /// </summary>
        static int MapMeterType(string serviceType)
        {
            ServiceType value = ServiceType.None;
            try
            {
                if (!Enum.TryParse(serviceType, true, out value))
                    value = ServiceType.None;
                switch(value)
                {
                    case ServiceType.E:
                        value = ServiceType.E;
                        break;
                    case ServiceType.G:
                        value = ServiceType.G;
                        break;
                    case ServiceType.Both:
                        value = ServiceType.Both;
                        break;
                }
            }
            catch (Exception) { }
            return (int)value;
        }

        public static bool Map(ReportAuthenticateOutageResponse reportOutageResponse)
        {
            // The response must be non-null; only its success flag is kept.
            return reportOutageResponse.success;
        }

        public static OutageStatusResponse Map(Services.DTO.OutageStatusMicroResponse outageStatusMicroResponse)
        {

            // Every field comes from the nested status object, which must be non-null.
            return
               new OutageStatusResponse()
               {
                   EstimatedRestoreDateTime = outageStatusMicroResponse.status.etr,
                   Cause = outageStatusMicroResponse.status.cause,
                   Subcause = outageStatusMicroResponse.status.subCause,
                   StartDateTime = outageStatusMicroResponse.status.startTime,
                   Id = outageStatusMicroResponse.status.outageEventToken
               };
        }

        public static List<NotificationPreference> Map(PreferenceResponse preferenceResponse)
        {
            // Flattens all preference sets into one list, keeping set order and then preference
            // order within each set.
            List<NotificationPreference> list = new List<NotificationPreference>();
            foreach (var item in preferenceResponse.preferenceSets)
            {
                foreach (var preference in item.preferences)
                {
                    var result = new NotificationPreference();
                    result = preference;
                    // The type comparison ignores case. For an unsubscribed usgalt preference the
                    // threshold entry is kept but set to null, so its attributes must be non-null.
                    // Subscribed usgalt preferences keep their threshold, and for every other type
                    // the threshold key is removed when present.
                    if (result.preferenceType.ToLower() == "usgalt" && !result.isSubscribed)
                    {
                        result.attributes["threshold"] = null;
                    }
                    if (result.preferenceType.ToLower() != "usgalt")
                    {
                        if (result.attributes != null && result.attributes.ContainsKey("threshold"))
                        {
                            result.attributes.Remove("threshold");
                        }
                    }
                    list.Add(result);
                }
            }
            return list;
        }
        /// <summary>
        /// To get the list of Budget Billing content
        /// </summary>
        public static List<DALSALIN.Mobile.Services.BudgetBillHistoryDetailedResponse> Map(List<DALSALIN.Mobile.Services.BudgetBillHistoryDetailedResponse> lstBudgetBillingHistory)
        {
            // Copies only action, amount and date into new objects, so any other fields on the
            // input items stay at their defaults in the result. The input list must be non-null.
            List<DALSALIN.Mobile.Services.BudgetBillHistoryDetailedResponse> lstBudgetBilling = new List<DALSALIN.Mobile.Services.BudgetBillHistoryDetailedResponse>();

            lstBudgetBillingHistory.ForEach(obj =>
            {
                DALSALIN.Mobile.Services.BudgetBillHistoryDetailedResponse budgetBill = new BudgetBillHistoryDetailedResponse();
                budgetBill.action = obj.action;
                budgetBill.amount = obj.amount;
                budgetBill.date = obj.date;
                lstBudgetBilling.Add(budgetBill);
            });

            return lstBudgetBilling;
        }
    }
}
