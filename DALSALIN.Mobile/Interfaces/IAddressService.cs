/*
 * Declares the address lookups: validating service and mailing addresses, listing electric
 * services at an address, verifying an outage report, fetching state and country lists, and
 * producing address suggestions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IAddressService
    {
        Task<List<ServiceAddress>> GetElectricServiceList(string address1, string address2, string city, string postalCode);

        Task<VerifyOutageAddressResponse> VerifyOutageReport(LegacyVerifyAddressInfo requestbody);

        Task<ServiceAddressResponse> ValidateAddress(string address1, string address2, string city, string postalCode);

        Task<Dictionary<string, string>> GetStates(string token, bool cache);

        Task<Dictionary<string, string>> GetCountry(string token, bool cache);

        Task<ValidateMailingAddressResponse> MailingValidateAddress(string address1, string address2, string city, string postalCode, string state, string country);

        Task<ServiceAddressSuggestionResponse> GetAddressSuggestions(string searchString);

        Task<List<CloudSearchAddress>> GetAddressSuggestionList(string cloudSearchQuery);

        /// <summary>
        /// Builds the query string that GetAddressSuggestionList takes. Unlike the other members,
        /// it is synchronous.
        /// </summary>
        string GetCloudSearchQuery(string address1);
    }
}
