/*
 * Records a customer interaction by building a create-interaction request and sending it through
 * the injected customer service. When the caller leaves the code group blank, SetAdditionalData
 * picks a code group and composes the note from the interaction type and the record's Tokens.
 * CreateAsync then checks that a BPID and a code group are present, fills the remaining request
 * fields with fixed values or empty strings, and returns the service response. SetAdditionalData
 * writes into the record before the BPID check runs, so the record has already been changed when
 * that check throws.
 */
using System;
using System.Threading.Tasks;

using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Services;
using static DALSALIN.Mobile.Utilities.Constants.InteractionRecord;

namespace DALSALIN.Mobile.Providers
{
    public class InteractionRecord : IInteractionRecord
    {
        private readonly ICustomerService customerService;
        public InteractionRecord(ICustomerService customerService)
        {
            // The service is required at construction, so CreateAsync can call it without a null
            // check.
            this.customerService = customerService ?? throw new ArgumentNullException(nameof(customerService));
        }

        /// <summary>
        /// Completes the record if needed, validates it, maps it onto a
        /// CreateCustomerInteractionRequest with AccountID taken from the current credentials, and
        /// awaits the customer service call.
        /// </summary>
        public async Task<CustomerInteractionResponse> CreateAsync(AccountInteractionRecord data)
        {
            // A code group supplied by the caller skips the lookup entirely, so the caller's Note
            // is sent as given, without the "Channel = Mobile App" prefix.
            if (string.IsNullOrWhiteSpace(data.CodeGroup))
            {
                data = SetAdditionalData(data);
            }

            // The BPID becomes the request's AccountID; a blank one stops the call with an
            // ArgumentNullException whose parameter name is "BPID".
            if (string.IsNullOrWhiteSpace(App.Locator.CredentialsService.BPID))
            {
                throw new ArgumentNullException(nameof(App.Locator.CredentialsService.BPID));
            }

            // When the code group started out blank, SetAdditionalData either assigned one or
            // threw, so this check applies to the caller-supplied value.
            if (string.IsNullOrWhiteSpace(data.CodeGroup))
            {
                throw new ArgumentNullException(nameof(data.CodeGroup));
            }

            // Optional text fields that are null become empty strings, and the category, GUID and
            // status fields are always sent empty. DateFrom comes from UtcNow, so its zzz offset
            // always renders as +00:00.
            var request = new CreateCustomerInteractionRequest
            {
                AccountID = App.Locator.CredentialsService.BPID,
                Description = data.Description ?? string.Empty,
                Note = data.Note ?? string.Empty,
                PremiseID = data.PremiseId ?? string.Empty,
                BusinessAgreementID = data.BusinessAgreementId ?? string.Empty,
                Priority = 5,
                InteractionRecordReasonID = data.CodeGroup,
                InteractionRecordCategory1 = string.Empty,
                InteractionRecordCategory2 = string.Empty,
                InteractionRecordCategory1GUID = string.Empty,
                InteractionRecordCategory2GUID = string.Empty,
                ChannelID = "Z14", //This is the ChannelID that represents the mobile app
                DateFrom = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                IncomingFlag = true,
                DocumentStatusID = string.Empty
            };

            // The service response is returned unchanged, and any exception from the service
            // reaches the caller.
            return await customerService.CreateCustomerInteractionAsync(request);
        }

        /// <summary>
        /// Maps each supported InteractionType to a fixed code group and a note template that is
        /// filled from named entries in data.Tokens. Each case reads only the token keys its
        /// template names.
        /// </summary>
        private AccountInteractionRecord SetAdditionalData(AccountInteractionRecord data)
        {
            switch (data.InteractionType)
            {
                case InteractionType.Other:
                    data.CodeGroup = "A1-ZINQ-OTHR";
                    // The contact-us cases share one template: the customer email, a fixed line,
                    // the topic label and the customer message, read from the "CustomerEmail" and
                    // "Message" tokens.
                    data.Note = $"Customer Email = {data.Tokens["CustomerEmail"]} " +
                                $"\nCustomer Submitted Contact us form. " +
                                $"\nTopic = Other " +
                                $"\nCustomer Message = {data.Tokens["Message"]}";
                    break;
                case InteractionType.UpdateLandLinePhoneNumber:
                    data.CodeGroup = "A1-ZMNT-LAND";
                    // The contact-detail update cases record old and new values from paired
                    // tokens, such as "OldLandLineNumber" and "NewLandLineNumber".
                    data.Note = $"Customer updated their landline phone number" +
                                $"\nPrevious Landline Phone Number = {data.Tokens["OldLandLineNumber"]}" +
                                $"\nNew Landline Phone Number = {data.Tokens["NewLandLineNumber"]}";
                    break;
                case InteractionType.UpdateWorkPhoneNumber:
                    data.CodeGroup = "A1-ZMNT-WORK";
                    data.Note = $"Customer updated their work phone number" +
                                $"\nPrevious Work Phone Number = {data.Tokens["OldWorkNumber"]}" +
                                $"\nNew Work Phone Number = {data.Tokens["NewWorkNumber"]}";
                    break;
                case InteractionType.UpdateMobilePhoneNumber:
                    data.CodeGroup = "A1-ZMNT-MBLE";
                    data.Note = $"Customer updated their mobile phone number" +
                                $"\nPrevious Mobile Phone Number = {data.Tokens["OldCellNumber"]}" +
                                $"\nNew Mobile Phone Number = {data.Tokens["NewCellNumber"]}";
                    break;
                case InteractionType.UpdateEmailAddress:
                    data.CodeGroup = "A1-ZMNT-EMIL";
                    data.Note = $"Customer updated their email address" +
                                $"\nPrevious Email Address = {data.Tokens["OldEmail"]}" +
                                $"\nNew Email Address = {data.Tokens["NewEmail"]}";
                    break;
                case InteractionType.BillDueDateChange:
                    data.CodeGroup = "A1-ZBIL-CBDD";
                    data.Note = $"Customer changed bill due date period" +
                                $"\nPrevious Bill Due Date Period = {data.Tokens["CurrentDueDate"]}" +
                                $"\nNew Bill Due Date Period = {data.Tokens["NewDueDate"]}";
                    break;
                case InteractionType.EnrollPaperlessBilling:
                    data.CodeGroup = "A1-ZBIL-PBE";
                    // The paperless billing cases use fixed text and need no tokens.
                    data.Note = $"Customer enrolled in paperless billing";
                    break;
                case InteractionType.UnEnrollPaperlessBilling:
                    data.CodeGroup = "A1-ZBIL-PBUE";
                    data.Note = $"Customer unenrolled from paperless billing";
                    break;
                case InteractionType.ContactUsFormWithBillingAndPaymentTopic:
                    data.CodeGroup = "A1-ZINQ-BLPY";
                    data.Note = $"Customer Email = {data.Tokens["CustomerEmail"]} " +
                                $"\nCustomer Submitted Contact us form. " +
                                $"\nTopic = Billing and Payments " +
                                $" \nCustomer Message = {data.Tokens["Message"]}";
                    break;
                case InteractionType.ContactUsFormWithMyAccountTopic:
                    data.CodeGroup = "A1-ZINQ-MACT";
                    data.Note = $"Customer Email = {data.Tokens["CustomerEmail"]} " +
                                $"\nCustomer Submitted Contact us form. " +
                                $"\nTopic = My Account " +
                                $" \nCustomer Message = {data.Tokens["Message"]}";
                    break;
                case InteractionType.ContactUsFormWithOutagesTopic:
                    data.CodeGroup = "A1-ZINQ-OTGS";
                    data.Note = $"Customer Email = {data.Tokens["CustomerEmail"]} " +
                                $"\nCustomer Submitted Contact us form. " +
                                $"\nTopic = Outages " +
                                $"\nCustomer Message = {data.Tokens["Message"]}";
                    break;
                case InteractionType.ContactUsFormWithProfileAndAlertsTopic:
                    data.CodeGroup = "A1-ZINQ-PRAL";
                    data.Note = $"Customer Email = {data.Tokens["CustomerEmail"]} " +
                                $"\nCustomer Submitted Contact us form. " +
                                $"\nTopic = Profile and Alerts " +
                                $" \nCustomer Message = {data.Tokens["Message"]}";
                    break;
                case InteractionType.ContactUsFormWithStartOrStopServiceTopic:
                    data.CodeGroup = "A1-ZINQ-STST";
                    data.Note = $"Customer Email = {data.Tokens["CustomerEmail"]} " +
                                $"\nCustomer Submitted Contact us form. " +
                                $"\nTopic = Start or Stop Service " +
                                $" \nCustomer Message = {data.Tokens["Message"]}";
                    break;
                case InteractionType.UpdateOutageNotificationPreferences:
                    data.CodeGroup = "A1-ZPRF-OUTG";
                    // The preference cases append with += rather than replace, so an existing Note
                    // stays in front. The "Changes" token follows the sentence with no separator,
                    // so it must carry its own leading spacing or line break.
                    data.Note += $"Customer updated their Outage notification preferences{data.Tokens["Changes"]}";
                    break;
                case InteractionType.UpdateAccontServiceNotificationPreferences:
                    data.CodeGroup = "A1-ZPRF-ACNT";
                    data.Note += $"Customer updated their Accounts & Services notification preferences{data.Tokens["Changes"]}";
                    break;
                case InteractionType.UpdatePromotionNotificaitonPreferences:
                    data.CodeGroup = "A1-ZPRF-PRMO";
                    data.Note += $"Customer updated their Promotions & Updates notification preferences{data.Tokens["Changes"]}";
                    break;
                case InteractionType.UpdateUsageAlertNotificationPreferences:
                    data.CodeGroup = "A1-ZPRF-BALR";
                    data.Note += $"Customer updated their Billing Alert notification preferences{data.Tokens["Changes"]}";
                    break;
                default:
                    // Any interaction type without a case here stops creation with an
                    // ArgumentException naming that type.
                    throw new ArgumentException($"The provided interaction type: {data.InteractionType} is not supported");
            }
            // The channel line goes in front of every composed note. With OldEmail "A" and
            // NewEmail "B", the note reads "Channel = Mobile App\nCustomer updated their email
            // address\nPrevious Email Address = A\nNew Email Address = B".
            data.Note = "Channel = Mobile App\n" + data.Note;
            return data;
        }
    }
}
