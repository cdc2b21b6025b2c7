/*
 * Wraps the app's address web calls. Each method builds a request model or a URL from a
 * GlobalSetting endpoint and passes it to the injected IRequestProvider, which sends the POST or
 * GET and deserializes the reply. Service-address verification cleans the first address line,
 * posts it and flattens the reply into ServiceAddress items; the outage check reuses that list and
 * maps it to a legacy response. Autocomplete builds a search query, picks the QA or default
 * endpoint by environment type, and turns the hits into CloudSearchAddress items, logging failures
 * instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services.ApiEnvironment;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Services
{
	public class AddressService : IAddressService
	{
		private readonly IRequestProvider _requestProvider;

		protected IAppSettings Settings { get { return App.Locator.Settings; } }

		public AddressService(IRequestProvider requestProvider)
		{
			_requestProvider = requestProvider;
		}

		/// <summary>
		/// Returns an empty list, not null, when the reply or its ServiceAddresses is null;
		/// address1 must be non-null because Replace is called on it.
		/// </summary>
		public async Task<List<ServiceAddress>> GetElectricServiceList(string address1, string address2, string city, string postalCode)
		{
		    List<ServiceAddress> addressesFound = new List<ServiceAddress>();
			var request = new VerifyAddressMicroRequest();
			// Ampersands are removed first, then double spaces are collapsed in one pass: "12  Oak
			// & Elm" becomes "12  Oak  Elm" and then "12 Oak Elm". A run of three spaces still
			// leaves two.
			request.Address1 = address1.Replace("&", string.Empty).Replace("  ", " ");
			request.Address2 = address2;
			request.City = city;
			request.PostalCode = postalCode;

			var uri = new UriBuilder(GlobalSetting.Instance.VerifyAddressEndpoint_MicroAPI);
			var shareInformation = await _requestProvider.PostAsync<ServiceAddressResponse>(uri.ToString(), request);
			if (shareInformation != null && shareInformation.ServiceAddresses != null)
			{
				shareInformation.ServiceAddresses.ForEach(x =>
				{
					// address2 keeps null when the reply has none; city, postal code and the two
					// ids are copied unchanged.
					addressesFound.Add(new ServiceAddress
					{
						Address = x.address1.Trim(),
						Address2 = x.address2?.Trim(),
						City = x.city,
						PostalCode = x.postalCode,
						PremiseId = x.premiseId,
						DeviceLocationId = x.deviceLocationId
					});
				});
				
				
			}
			return addressesFound;
		}

		/// <summary>
		/// The escaped search string is appended directly to the endpoint, so the configured
		/// endpoint must end where the query value begins; a null search string sends an empty
		/// value.
		/// </summary>
		public async Task<ServiceAddressSuggestionResponse> GetAddressSuggestions(string searchString)
		{
		    var url = GlobalSetting.Instance.ServiceAddressSearchAutocompleteEndpoint;

		    // In the QA environment a separate autocomplete endpoint replaces the default one.
		    if (EnvironmentService.Instance.Settings.Type == EnvironmentType.Qa)
		    {
		        url = GlobalSetting.Instance.ServiceAddressQASearchAutocompleteEndpoint;
		    }
		    
			var uri = new UriBuilder(url + Uri.EscapeDataString(searchString ?? string.Empty));
			var shareInformation = await _requestProvider.GetAsyncWithNoToken<ServiceAddressSuggestionResponse>(uri.ToString(),false);
			return shareInformation;
		}

		/// <summary>
		/// Any exception from the request is logged with the query text and swallowed, so callers
		/// get a possibly empty list instead of an error.
		/// </summary>
		public async Task<List<CloudSearchAddress>> GetAddressSuggestionList(string cloudSearchQuery)
		{
			List<CloudSearchAddress> suggesions = new List<CloudSearchAddress>();
			try
			{
				var suggesitons = await GetAddressSuggestions(cloudSearchQuery);
				if (suggesitons != null)
				{
					// The lifted comparison is false when hits or hit is null, so both missing
					// levels and an empty array add nothing.
					if (suggesitons.hits?.hit?.Length > 0)
					{
						foreach (var item in suggesitons.hits.hit)
						{
							suggesions.Add(item.fields);
						}
					}
				}
			}
			catch (Exception ex)
			{
				App.Telemetry.Error("Error getting address suggestions from search service: " + ex.Message + ". Search string '" + cloudSearchQuery + "'",ex,this.GetType(),"GetAddressSuggestionList");
			}

			return suggesions;
		}

		/// <summary>
		/// Turns each word into an exact-or-prefix term, e.g. "12 Oak" gives "(12 |12*) (Oak |Oak*)
		/// " with a trailing space. Empty parts from repeated spaces are skipped, and null input
		/// gives an empty string.
		/// </summary>
		public string GetCloudSearchQuery(string address1)
		{
			var addressParts = address1?.Trim().Split(' ');
			var query = string.Empty;
			if (addressParts == null) return query;

			foreach (var addressPart in addressParts)
			{
				if (!string.IsNullOrWhiteSpace(addressPart))
				{
					query += "(" + addressPart + " |" + addressPart + "*) ";
				}
			}

			return query;
		}

		public async Task<VerifyOutageAddressResponse> VerifyOutageReport(LegacyVerifyAddressInfo requestbody)
		{
			// requestbody and its Address must be non-null; the lines are passed through the same
			// cleaning and posting as GetElectricServiceList.
			return MicroAPIToLegacyMapper.Map(await GetElectricServiceList(requestbody.Address.Line1, requestbody.Address.Line2, requestbody.Address.City, requestbody.Address.ZipOrPostalCode));
		}

		/// <summary>
		/// Applies the same first-line cleaning as GetElectricServiceList but returns the raw
		/// response, which may be null, without flattening it.
		/// </summary>
		public async Task<ServiceAddressResponse> ValidateAddress(string address1, string address2, string city, string postalCode)
		{
			var request = new VerifyAddressMicroRequest();
			request.Address1 = address1.Replace("&", string.Empty).Replace("  ", " ");
			request.Address2 = address2;
			request.City = city;
			request.PostalCode = postalCode;

			var url = new UriBuilder(GlobalSetting.Instance.ValidateAddressEndpoint_MicroAPI);
			return await _requestProvider.PostAsync<ServiceAddressResponse>(url.ToString(), request);
		}

		public async Task<Dictionary<string, string>> GetStates(string token,bool cache)
		{
			var url = new UriBuilder(string.Format(GlobalSetting.Instance.StatesEndpoint));
			// The cache flag is passed straight to the provider.
			return await _requestProvider.GetAsync<Dictionary<string, string>>(url.ToString(), cache);
		}

		public async Task<Dictionary<string, string>> GetCountry(string token,bool cache)
		{
			var url = new UriBuilder(string.Format(GlobalSetting.Instance.CountryEndpoint));
			return await _requestProvider.GetAsync<Dictionary<string, string>>(url.ToString(), cache);
		}

		public async Task<ValidateMailingAddressResponse> MailingValidateAddress(string address1, string address2, string city, string postalCode, string state, string country )
		{
			// Mailing addresses are sent exactly as given, without the ampersand and space
			// cleaning applied to service addresses.
			var request = new MailingAddressModel();
			request.address1 = address1;
			request.address2 = address2;
			request.city = city;
			request.postalCode = postalCode;
			request.stateOrProvince = state;
			request.country = country;

			var url = new UriBuilder(GlobalSetting.Instance.ValidateMailingAddressEndPoint);
			return await _requestProvider.PostAsync<ValidateMailingAddressResponse>(url.ToString(), request);
		}
	}
}
