/*
 * Wraps the customer endpoints of the micro API. Each method builds its address from
 * GlobalSetting.Instance and sends the request through the injected IRequestProvider. It then
 * returns the reply as it came, mapped to another shape, or reduced to a bool. The request
 * provider is the only state kept, and business partner ids for the personal identifier calls are
 * read from App.Locator.CredentialsService at call time. Profile creation needs a set order:
 * GetBpIdAsync runs first, and a failed lookup stops the create request from being sent.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;

using DALSALIN.Mobile.FeatureToggle;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Utilities;

using Xamarin.Essentials;

using static DALSALIN.Mobile.App;

namespace DALSALIN.Mobile.Services
{
    public class CustomerService : ICustomerService
    {
        /// <summary>
        /// Carries out every HTTP call in this class; the service keeps no other state.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// Read from the locator on each access rather than stored.
        /// </summary>
        protected IAppSettings Settings => App.Locator.Settings;

        public CustomerService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// Returns true when the profile post comes back with an empty or null body, and false when
        /// the business partner lookup yields nothing.
        /// </summary>
        public async Task<bool> CreateProfileAsync(CreateAccountInfo accountInfo)
        {
            var requestBody = new DTO.Request.CreateAccountRequest();

            // Convert.ToInt64 throws FormatException for an account number that is not numeric,
            // and gives 0 for a null one.
            requestBody.customer = new DTO.Request.Customer
            {
                contractAccountNumber = Convert.ToInt64(accountInfo.AccountNumber),
                nameOnBill = accountInfo.NameAsPerBill
            };
            requestBody.customerCredentials = new DTO.Request.CustomerCredentials
            {
                password = accountInfo.Password,
                userName = accountInfo.UserName
            };
            requestBody.email = accountInfo.EmailID;
            requestBody.phone = new PhoneNumberInfo
            {
                number = accountInfo.PhoneNumber,
                type = accountInfo.PhoneType.ToString(),
                extension = null
            };
            // Security answers are sent only while the EmailVerification feature is off; with it
            // on, the list stays null. AddRange throws if SecurityModel is null, so the caller
            // must fill it in this case.
            if (!Features.EmailVerification.Enabled)
            {
                requestBody.securityQuestionResponses = new List<UpdateSecurityModel>();
                requestBody.securityQuestionResponses.AddRange(accountInfo.SecurityModel);
            }
            // The lookup must come first: with no lookup result the method returns false before
            // posting, while a result with an empty bpId still posts, just without a bpId.
            var customerInfo = await GetBpIdAsync(accountInfo);
            if (customerInfo != null)
            {
                if (!string.IsNullOrEmpty(customerInfo.bpId))
                {
                    requestBody.bpId = customerInfo.bpId;
                }

            }
            else
            {//Mcs profile look up has failed , dalsalin customer ID is required 
                return false;
            }


            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.CreateProfileEndPoint_MicroAPI}");

            var uri = uriBuilder.ToString();


            var response = await _requestProvider.PostAsync<string>(uri, requestBody);

            // An empty or null body counts as success, and any returned text counts as failure.
            return string.IsNullOrEmpty(response);

        }

        public async Task<CustomerLookUp> GetBpIdAsync(CreateAccountInfo accountInfo)
        {

            // Only the name is escaped, so "A & B" becomes "A%20%26%20B" and the ampersand cannot
            // split the query; the account number is appended as given.
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.ProfileLookUpEndPoint_MicroAPI}" + "?NameOnBill=" + Uri.EscapeDataString(accountInfo.NameAsPerBill ?? string.Empty) + "&ContractAccountNumber=" + accountInfo.AccountNumber);

            var uri = uriBuilder.ToString();

            // The lookup bypasses the cache, so the customer id is fetched fresh on every call.
            CustomerLookUp customerInfo = await _requestProvider.GetAsync<CustomerLookUp>(uri, useCache: false);

            return customerInfo;

        }

        public async Task<ProfileInfo> GetProfileInfoAsync(string authToken, bool useCache = true)
        {

            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.GetProfileEndPoint_MicroAPI}");

            var uri = uriBuilder.ToString();

            // Fetched without the cache and converted to the legacy ProfileInfo shape by
            // MicroAPIToLegacyMapper; a null reply gives null.
            var customer = await _requestProvider.GetAsync<ProfileInfoMicro>(uri, useCache: false);

            if (customer != null)
            {

                return MicroAPIToLegacyMapper.Map(customer);
            }
            return null;

        }



        public async Task<bool> UpdateEmailAsync(string newEmail, string token)
        {
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.EmailEndPoint_MicroAPI}");

            var uri = uriBuilder.ToString();

            // The new address is the whole PUT body, and an empty or null reply means success.
            var response = await _requestProvider.PutAsync<string>(uri, newEmail);

            return string.IsNullOrEmpty(response);
        }

        public async Task<bool> UpdatePhoneNumbersAsync(List<LegacyPhoneNumberInfo> updatedPhoneNumbers, string token)
        {
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.PhoneNumberEndpoint_MicroAPI}");

            var uri = uriBuilder.ToString();
            var responseList = new List<bool>();
            // Only entries flagged IsModified are sent, with one PUT each, in list order. A failed
            // entry does not stop the later entries from being sent.
            foreach (var newPhone in updatedPhoneNumbers)
            {
                if (newPhone.IsModified)
                {
                    // An empty number goes out as "0", and the location code is lower-cased, so
                    // LocationCode must not be null for a modified entry.
                    var requestObject = new PhoneNumberInfo
                    {
                        extension = newPhone.Extension,
                        number = string.IsNullOrEmpty(newPhone.Number) ? "0" : newPhone.Number,
                        type = newPhone.LocationCode.ToLower()
                    };
                    var response = await _requestProvider.PutAsync<string>(uri, requestObject);

                    responseList.Add(string.IsNullOrEmpty(response));
                }
            }

            // Returns false if any update that was sent failed. For example, three entries with
            // two modified whose replies are empty and then "error" give [true, false], so the
            // result is false. A list with nothing modified returns true.
            if (responseList.Any(q => q == false))
            {
                return false;

            }

            return true;
        }

        public async Task<CustomerNameResponse> GetCustomerNameAsync(string token, bool useCache = true)
        {
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.GetProfileEndPoint_MicroAPI}");

            var uri = uriBuilder.ToString();

            // A null profile still yields a response object, with FullName null. Otherwise the
            // organisation name is used when it is not empty, and the customer name when it is.
            var profile = await _requestProvider.GetAsync<ProfileInfoMicro>(uri, useCache: false);

            return new CustomerNameResponse
                {
                    FullName = (!string.IsNullOrEmpty(profile?.OrganizationName)) ? profile.OrganizationName : profile?.CustomerName
                };


        }

        public async Task<DTO.Response.CancelMoveInResponse> CancelMoveInAsync(string authToken, string contactId)
        {
            // The contactId argument fills the contractId field of the request.
            var request = new CancelMoveInRequest
            {
                contractId = contactId
            };

            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.CancelMoveInEndpoint_MicroAPI));

            var uri = uriBuilder.ToString();

            return await _requestProvider.PostAsync<DTO.Response.CancelMoveInResponse>(uri, request);

        }

        public async Task<DTO.Response.ChangeMoveInResponse> ChangeMoveInAsync(string authToken, string accountNumber, DateTime newMoveInDate)
        {
            var request = new ChangeMoveInRequest
            {
                newMoveInDate = newMoveInDate
            };

            // The account number is appended straight onto the endpoint path.
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.ChangeMoveInEndpoint_MicroAPI}{accountNumber}");

            var uri = uriBuilder.ToString();

            return await _requestProvider.PostAsync<DTO.Response.ChangeMoveInResponse>(uri, request);

        }

        public async Task<List<DateTime>> GetInvalidServiceDatesAsync(DateTime moveInFrom, DateTime moveInTo, bool useCache = true)
        {
            // The endpoint is a format string whose first two placeholders take the range. Each
            // date is written in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss with no offset.
            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.InvalidMoveinDatesEndpoint, moveInFrom.ToString("s"), moveInTo.ToString("s")));

            var uri = uriBuilder.ToString();

            var result = await _requestProvider.GetAsync<InvalidMoveinDatesResponse>(uri, useCache: useCache);


            // Null when the service returns nothing.
            return result?.invalidMoveinDates;
        }

        public async Task<List<string>> GetPersonaldentiferTypesAsync()
        {
            var result = new List<string>();

            // The current BPID fills the endpoint's placeholder.
            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.GetPersonalIdentifierTypesEndpoint, App.Locator.CredentialsService.BPID));

            var uri = uriBuilder.ToString();

            var identifierTypes = await _requestProvider.GetAsync<PersonalIdentifierTypesResponse>(uri, useCache: false);

            // Returns an empty list, not null, when the reply or its identifiers are missing.
            if (identifierTypes != null && identifierTypes.identifiers != null)
            {
                identifierTypes.identifiers.ForEach(q => result.Add(q.IdentifierType));
            }
            return result;
        }

        public async Task<bool> ValidatePersonalIdentifierAsync(Enums.PersonalIdentifierType identifierType, string identifierNumber)
        {
            // For SSB_ID, a value that parses as a date in the current culture is rewritten as
            // MM/dd/yyyy before it is sent; any other value goes out unchanged.
            if (identifierType == Enums.PersonalIdentifierType.SSB_ID && DateTime.TryParse(identifierNumber, out DateTime date))
            {
                identifierNumber = date.ToString("MM/dd/yyyy");
            }
            var request = new PersonalIdentiferRequest
            {
                bpId = App.Locator.CredentialsService.BPID,
                identifierType = identifierType.ToString(),
                identifierNo = identifierNumber
            };
            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.ValidatePersonalIdentifierTypeResponseEndpoint));

            var uri = uriBuilder.ToString();

            var validatePersonalIdentifierResponse = await _requestProvider.PostAsync<ValidatePersonalIdentifierResponse>(uri, request);

            // A null reply counts as no match.
            return (validatePersonalIdentifierResponse != null) ? validatePersonalIdentifierResponse.piiMatch : false;
        }

        /// <summary>
        /// Uses the same request shape as validation, plus idEntryDate, and sends the number
        /// without any date rewriting.
        /// </summary>
        public async Task<PersonalIdentiferResponse> CreatePersonalIdentifierAsync(Enums.PersonalIdentifierType identifierType, string identifierNumber, string IdEntryDate)
        {
            var request = new PersonalIdentiferRequest
            {
                bpId = App.Locator.CredentialsService.BPID,
                identifierType = identifierType.ToString(),
                identifierNo = identifierNumber,
                idEntryDate = IdEntryDate
            };

            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.CreatePersonalIdentifierEndpoint));

            var uri = uriBuilder.ToString();

            return await _requestProvider.PostAsync<PersonalIdentiferResponse>(uri, request);
        }

        public async Task<AuthorizedContactResponse> AddAuthorizedContactAsync(AuthorizedContactRequest authContactRequest)
        {
            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.AddContactCustomerEndpoint));

            var uri = uriBuilder.ToString();

            return await _requestProvider.PostAsync<AuthorizedContactResponse>(uri, authContactRequest);
        }

        public async Task<CleanMoveInResponse> CleanMoveInAsync(CleanMoveInRequest clearnMoveInRequest)
        {
            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.CleanMoveInEndpoint));

            var uri = uriBuilder.ToString();

            return await _requestProvider.PostAsync<CleanMoveInResponse>(uri, clearnMoveInRequest);

        }

        public async Task<GetPremisesResponse> GetPremisesAsync(string token, string bpId, bool useCache = true)
        {
            // The business partner id is appended directly to the endpoint, and the cache is
            // bypassed.
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.CustomerManagePremises_MicroAPI}{bpId}");

            var uri = uriBuilder.ToString();

            var premises = await _requestProvider.GetAsync<GetPremisesResponse>(uri, useCache: false);

            return premises;

        }

        public async Task<MoveOutStopServiceResponse> MoveOutStopServiceAsync(long contractId, List<long> installmentIds, DateTime moveOutDate, string authToken, bool isFlowStop, bool? letterOfCredit = false)
        {
            // This endpoint is used as it is, without passing through UriBuilder.
            string uri = GlobalSetting.Instance.CustomerStopServiceMoveOutEndpoint;

            // The date keeps its UTC offset through the zzz specifier, and tenantBPId is always
            // sent as 0.
            var request = new MoveOutStopServiceRequest()
            {
                contractAccountId = contractId,
                installationIds = installmentIds,
                moveOutDate = moveOutDate.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                tenantBPId = 0
            };


            // A null letterOfCredit counts as false, so the field is "X" only when it is true and
            // empty otherwise.
            if (letterOfCredit.GetValueOrDefault())
            {
                request.letterOfCredit = "X";
            }
            else
            {
                request.letterOfCredit = string.Empty;

            }
            // isFlowStop picks which of the two stop reason codes is sent.
            if (isFlowStop)
            {
                request.stopReason = "wEBO";
            }
            else
            {
                request.stopReason = "mOVE";

            }

            return await _requestProvider.PostAsync<MoveOutStopServiceResponse>(uri, request);
        }

        public async Task<CustomerInteractionResponse> CreateCustomerInteractionAsync(CreateCustomerInteractionRequest request)
        {
            var uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.InteractionEndpoint_MicroAPI));

            var uri = uriBuilder.ToString();

            return await _requestProvider.PostAsync<CustomerInteractionResponse>(uri, request);
        }

        public async Task<ApplicationDraftsResponse> GetStartServiceApplicationDraftsAsync(string authToken)
        {
            UriBuilder uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.GetDraftApplicationsListEndpoint));

        
            // The draft list passes false as its second argument, while the details call further
            // down passes true.
            var drafts = await _requestProvider.GetAsync<ApplicationDraftsResponse>(uriBuilder.ToString(), false);

            return drafts;
        }

        public async Task<ApplicationDraftDeletedResponse> DeleteStartServiceApplicationDraftAsync(string authToken, string premiseId)
        {
            // premiseId is appended to the query as given.
            UriBuilder uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.DeleteDraftApplicationEndpoint + "?premiseId=" + premiseId));

           var response = await _requestProvider.DeleteAsync<ApplicationDraftDeletedResponse>(uriBuilder.ToString());

            return response;
        }

        public async Task<ApplicationDraftSavedResponse> SaveStartServiceApplicationDraftAsync(StartServiceManager request)
        {
            UriBuilder uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.SaveDraftApplicationEndpoint));

            // The whole StartServiceManager is posted as the draft body.
            var response = await _requestProvider.PostAsync<ApplicationDraftSavedResponse>(uriBuilder.ToString(), request);

            return response;
        }

        public async Task<ApplicationDraftDetailsResponse> GetStartServiceApplicationDraftDetails(string authToken, long premiseId)
        {
            // Fetches the details of one premise's draft, with premiseId written into the query as
            // a number.
            UriBuilder uriBuilder = new UriBuilder(string.Format(GlobalSetting.Instance.GetDraftApplicationDetailsEndpoint +"?premiseId="+premiseId.ToString()));

            var drafts = await _requestProvider.GetAsync<ApplicationDraftDetailsResponse>(uriBuilder.ToString(), true);

            return drafts;
        }
    }

}
