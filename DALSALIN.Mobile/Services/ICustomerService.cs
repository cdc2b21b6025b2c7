/*
 * Asynchronous contract for customer account work against the back end. It covers creating and
 * reading profiles and customer names, updating email and phone numbers, and customer lookup from
 * account creation data. It also covers move-in and move-out actions, invalid service dates,
 * personal identifier checks, authorized contacts, customer interactions and start-service drafts.
 * Every useCache parameter here defaults to true.
 */
using System;
using System.Collections.Generic;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.DTO.Response;
using System.Threading.Tasks;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Services
{
    public interface ICustomerService
    {
        Task<bool> CreateProfileAsync(CreateAccountInfo accountInfo);
        Task<ProfileInfo> GetProfileInfoAsync(string authToken, bool useCache = true);
        Task<CustomerNameResponse> GetCustomerNameAsync(string token, bool useCache = true);
        Task<bool> UpdateEmailAsync(string newEmail, string token);
        Task<bool> UpdatePhoneNumbersAsync(List<LegacyPhoneNumberInfo> updatedPhoneNumbers, string token);
        Task<CustomerLookUp> GetBpIdAsync(CreateAccountInfo accountInfo);
        Task<CancelMoveInResponse> CancelMoveInAsync(string authToken, string contactId);
        /// <summary>
        /// Takes the account number and the new date as separate arguments and returns a response
        /// object, not a bool.
        /// </summary>
        Task<ChangeMoveInResponse> ChangeMoveInAsync(string authToken, string accountNumber, DateTime newMoveInDate);
        Task<List<DateTime>> GetInvalidServiceDatesAsync(DateTime moveInFrom, DateTime moveInTo, bool useCache = true);
        Task<List<string>> GetPersonaldentiferTypesAsync();
        Task<bool> ValidatePersonalIdentifierAsync(PersonalIdentifierType identifierType, string identifierNumber);
        Task<PersonalIdentiferResponse> CreatePersonalIdentifierAsync(PersonalIdentifierType identifierType, string identiferNumber, string IdEntryDate);
        Task<AuthorizedContactResponse> AddAuthorizedContactAsync(AuthorizedContactRequest authContactRequest);
        Task<CleanMoveInResponse> CleanMoveInAsync(CleanMoveInRequest clearnMoveInRequest);
        Task<GetPremisesResponse> GetPremisesAsync(string token, string bpId, bool useCache = true);
        /// <summary>
        /// isFlowStop has no default and must always be supplied; letterOfCredit is a nullable bool
        /// defaulting to false, so callers may also pass null.
        /// </summary>
        Task<MoveOutStopServiceResponse> MoveOutStopServiceAsync(long contractId, List<long> installmentIds, DateTime moveOutDate, string authToken, bool isFlowStop, bool? letterOfCredit = false);
        Task<CustomerInteractionResponse> CreateCustomerInteractionAsync(CreateCustomerInteractionRequest request);

        //Drafts
        Task<ApplicationDraftsResponse> GetStartServiceApplicationDraftsAsync(string authToken);
        /// <summary>
        /// Deletion keys the draft by a string premise id, while the details lookup below takes a
        /// long, so callers holding one form must convert it.
        /// </summary>
        Task<ApplicationDraftDeletedResponse> DeleteStartServiceApplicationDraftAsync(string authToken, string permiseId);
        /// <summary>
        /// Saving takes the whole StartServiceManager instead of a token and id, unlike the other
        /// draft calls.
        /// </summary>
        Task<ApplicationDraftSavedResponse> SaveStartServiceApplicationDraftAsync(StartServiceManager request);
        Task<ApplicationDraftDetailsResponse> GetStartServiceApplicationDraftDetails(string authToken, long premiseId);

    }
}
