/*
 * Sends legacy customer-profile requests through an injected IRequestProvider, building each URL
 * from endpoints on GlobalSetting.Instance. Five public methods do real work: create profile,
 * fetch profile, fetch customer name, update email and update phone numbers; the three that return
 * bool report success when the response text is null or empty. Every other method throws
 * NotImplementedException. The same five operations are also implemented explicitly for
 * ICustomerService, and those explicit versions throw, so the working code runs only when called
 * on a LegacyCustomerService-typed reference, while calls through the interface reach the throwing
 * versions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Services
{
    public class LegacyCustomerService : ICustomerService
    {
        /// <summary>
        /// Set once by the constructor and used for every HTTP call; the constructor does not check
        /// it for null.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// Read from App.Locator on each access, so it reflects whatever settings object the
        /// locator holds at that moment.
        /// </summary>
        protected IAppSettings Settings => App.Locator.Settings;

        public LegacyCustomerService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// Copies the account form into a CreateAccountLegacyRequest field by field and POSTs it;
        /// NameAsPerBill becomes FullName and the security question is sent by its ID, with the
        /// answer and the plain password in the same body.
        /// </summary>
        public async Task<bool> CreateProfileAsync(CreateAccountInfo accountInfo)
        {
            var requestBody = new DTO.Request.CreateAccountLegacyRequest();

            requestBody.FullName = accountInfo.NameAsPerBill;
            requestBody.AccountNumber = accountInfo.AccountNumber;
            requestBody.SecurityQuestion = accountInfo.SecurityQuestionID;
            requestBody.SecurityAnswer = accountInfo.SecurityQuestionAnswer;
            requestBody.Username = accountInfo.UserName;
            requestBody.Password = accountInfo.Password;
            requestBody.EmailAddress = accountInfo.EmailID;

            // UriBuilder parses the configured endpoint into a full absolute URI string; an
            // endpoint with no scheme is given http.
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.CreateProfileEndPoint}");

            var uri = uriBuilder.ToString();

            var response = await _requestProvider.PostAsync<string>(uri, requestBody);

            // A null or empty reply means success; any non-empty returned text gives false.
            return string.IsNullOrEmpty(response);
        }

        public async Task<ProfileInfo> GetProfileInfoAsync(string authToken, bool useCache = true)
        {
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.ProfileEndPoint}");

            var uri = uriBuilder.ToString();

            // useCache is passed straight to the request provider, which decides whether a cached
            // reply is returned and deserializes it into ProfileInfo.
            ProfileInfo result = await _requestProvider.GetAsync<ProfileInfo>(uri, useCache: useCache);

            return result;
        }


        

        public async Task<bool> UpdateEmailAsync(string newEmail, string token)
        {
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.EmailEndPoint}");

            var uri = uriBuilder.ToString();

            // The new address alone forms the PUT body; how it is serialized is left to the
            // request provider.
            var response = await _requestProvider.PutAsync<string>(uri, newEmail);

            return string.IsNullOrEmpty(response);
        }

        public async Task<bool> UpdatePhoneNumbersAsync(List<LegacyPhoneNumberInfo> updatedPhoneNumbers, string token)
        {
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.PhoneNumberEndpoint}");

            var uri = uriBuilder.ToString();

            // The whole list goes in a single PUT, and an empty list is sent as it is.
            var response = await _requestProvider.PutAsync<string>(uri, updatedPhoneNumbers);

            return string.IsNullOrEmpty(response);
        }

        public async Task<CustomerNameResponse> GetCustomerNameAsync(string token, bool useCache = true)
        {
            // The API version text is appended directly after the endpoint with no separator, so
            // the endpoint value must end exactly where the version belongs.
            var uriBuilder = new UriBuilder($"{GlobalSetting.Instance.CustomerNameEndpoint}{GlobalSetting.Instance.Auth_LegacyAPIVersion}");

            var uri = uriBuilder.ToString();

            CustomerNameResponse result = await _requestProvider.GetAsync<CustomerNameResponse>(uri, useCache: useCache);

            return result;
        }

        /// <summary>
        /// From here the public members are placeholders that throw NotImplementedException as soon
        /// as they are called; because they are not async, the exception is raised synchronously
        /// rather than stored in a returned Task.
        /// </summary>
        public Task<List<DateTime>> GetInvalidServiceDatesAsync(DateTime moveInFrom, DateTime moveInTo, bool useCache = true)
        {
            throw new NotImplementedException();
        }

        public Task<DTO.Response.CancelMoveInResponse> CancelMoveInAsync(string authToken, string contactId)
        {
            throw new NotImplementedException();
        }

        public Task<DTO.Response.ChangeMoveInResponse> ChangeMoveInAsync(string authToken, string accountNumber, DateTime newMoveInDate)
        {
            throw new NotImplementedException();
        }

        public Task<List<string>> GetPersonaldentiferTypesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<bool> ValidatePersonalIdentifierAsync(Enums.PersonalIdentifierType identifierType, string identifierNumber)
        {
            throw new NotImplementedException();
        }

        public Task<PersonalIdentiferResponse> CreatePersonalIdentifierAsync(Enums.PersonalIdentifierType identifierType, string identiferNumber, string IdEntryDate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// For calls through ICustomerService, an explicit implementation takes priority over the
        /// same-named public method, so interface callers get NotImplementedException here although
        /// the public CreateProfileAsync above sends a request.
        /// </summary>
        Task<bool> ICustomerService.CreateProfileAsync(CreateAccountInfo accountInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Interface callers fetching a profile land here and get the exception, not the GET in the
        /// public GetProfileInfoAsync.
        /// </summary>
        Task<ProfileInfo> ICustomerService.GetProfileInfoAsync(string authToken, bool useCache)
        {
            throw new NotImplementedException();
        }

        Task<CustomerNameResponse> ICustomerService.GetCustomerNameAsync(string token, bool useCache)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The email and phone number updates behave the same way: the public versions send a PUT,
        /// while these explicit versions only throw.
        /// </summary>
        Task<bool> ICustomerService.UpdateEmailAsync(string newEmail, string token)
        {
            throw new NotImplementedException();
        }

        Task<bool> ICustomerService.UpdatePhoneNumbersAsync(List<LegacyPhoneNumberInfo> updatedPhoneNumbers, string token)
        {
            throw new NotImplementedException();
        }

        public Task<CustomerLookUp> GetBpIdAsync(CreateAccountInfo accountInfo)
        {
            throw new NotImplementedException();
        }

        public Task<AuthorizedContactResponse> AddAuthorizedContactAsync(AuthorizedContactRequest authContactRequest)
        {
            throw new NotImplementedException();
        }

        public Task<CleanMoveInResponse> CleanMoveInAsync(CleanMoveInRequest clearnMoveInRequest)
        {
            throw new NotImplementedException();
        }

        public Task<GetPremisesResponse> GetPremisesAsync(string token, string bpId, bool useCache = true)
        {
            throw new NotImplementedException();
        }

        public Task<MoveOutStopServiceResponse> MoveOutStopServiceAsync(long contractId, List<long> installmentIds, DateTime moveOutDate, string authToken, bool isFlowStop, bool? letterOfCredit = false)
        {
            throw new NotImplementedException();
        }

        public Task<CustomerInteractionResponse> CreateCustomerInteractionAsync(CreateCustomerInteractionRequest createCustomerInteractionRequest)
        {
            throw new NotImplementedException();
        }

        public Task<ApplicationDraftsResponse> GetStartServiceApplicationDraftsAsync(string authToken)
        {
            throw new NotImplementedException();
        }

        public Task<ApplicationDraftDeletedResponse> DeleteStartServiceApplicationDraftAsync(string authToken, string premiseId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This is not an explicit ICustomerService member; the explicit
        /// SaveStartServiceApplicationDraftAsync below takes the same StartServiceManager request
        /// and also throws.
        /// </summary>
        public Task<ApplicationDraftSavedResponse> SaveDraftApplication(StartServiceManager request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Explicit counterparts of the public stubs above: interface callers reach these and
        /// direct callers reach the public ones, and both throw.
        /// </summary>
        Task<DTO.Response.CancelMoveInResponse> ICustomerService.CancelMoveInAsync(string authToken, string contactId)
        {
            throw new NotImplementedException();
        }

        Task<DTO.Response.ChangeMoveInResponse> ICustomerService.ChangeMoveInAsync(string authToken, string accountNumber, DateTime newMoveInDate)
        {
            throw new NotImplementedException();
        }

        Task<List<DateTime>> ICustomerService.GetInvalidServiceDatesAsync(DateTime moveInFrom, DateTime moveInTo, bool useCache)
        {
            throw new NotImplementedException();
        }

        Task<List<string>> ICustomerService.GetPersonaldentiferTypesAsync()
        {
            throw new NotImplementedException();
        }

        Task<bool> ICustomerService.ValidatePersonalIdentifierAsync(Enums.PersonalIdentifierType identifierType, string identifierNumber)
        {
            throw new NotImplementedException();
        }

        Task<PersonalIdentiferResponse> ICustomerService.CreatePersonalIdentifierAsync(Enums.PersonalIdentifierType identifierType, string identiferNumber, string IdEntryDate)
        {
            throw new NotImplementedException();
        }

        Task<CustomerLookUp> ICustomerService.GetBpIdAsync(CreateAccountInfo accountInfo)
        {
            throw new NotImplementedException();
        }

        Task<AuthorizedContactResponse> ICustomerService.AddAuthorizedContactAsync(AuthorizedContactRequest authContactRequest)
        {
            throw new NotImplementedException();
        }

        Task<CleanMoveInResponse> ICustomerService.CleanMoveInAsync(CleanMoveInRequest clearnMoveInRequest)
        {
            throw new NotImplementedException();
        }

        Task<GetPremisesResponse> ICustomerService.GetPremisesAsync(string token, string bpId, bool useCache)
        {
            throw new NotImplementedException();
        }

        Task<MoveOutStopServiceResponse> ICustomerService.MoveOutStopServiceAsync(long contractId, List<long> installmentIds, DateTime moveOutDate, string authToken, bool isFlowStop, bool? letterOfCredit)
        {
            throw new NotImplementedException();
        }

        Task<CustomerInteractionResponse> ICustomerService.CreateCustomerInteractionAsync(CreateCustomerInteractionRequest request)
        {
            throw new NotImplementedException();
        }

        Task<ApplicationDraftsResponse> ICustomerService.GetStartServiceApplicationDraftsAsync(string authToken)
        {
            throw new NotImplementedException();
        }

        Task<ApplicationDraftDeletedResponse> ICustomerService.DeleteStartServiceApplicationDraftAsync(string authToken, string permiseId)
        {
            throw new NotImplementedException();
        }

        Task<ApplicationDraftSavedResponse> ICustomerService.SaveStartServiceApplicationDraftAsync(StartServiceManager request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Exists only as an explicit implementation, so it can be reached only through an
        /// ICustomerService reference, where it throws.
        /// </summary>
        Task<ApplicationDraftDetailsResponse> ICustomerService.GetStartServiceApplicationDraftDetails(string authToken, long premiseId)
        {
            throw new NotImplementedException();
        }
    }
}
