/*
 * Sends outage requests to configured endpoints. Each method reads a base address from
 * GlobalSetting, adds path segments where needed, runs the result through UriBuilder, and then
 * hands it to the injected request provider as a GET or POST. Events and statuses are fetched with
 * true in the flag slot that the usage-point lookup fills from useCache. Signed-in and guest
 * outage reports both post a LegacyCreateOutageRequest and return the provider's bool result. The
 * signed-in report is keyed by account and usage point, while the guest report is keyed by
 * address, session and transaction ids.
 */
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Services.Outage
{
	public class LegacyOutageService : Interfaces.IOutageService
	{
		private readonly IRequestProvider _requestProvider;
		protected IAppSettings Settings => App.Locator.Settings;

		public LegacyOutageService(IRequestProvider requestProvider)
		{
			_requestProvider = requestProvider;
		}


		public async Task<OutageEvents> GetOutageEventsAsync()
		{
			var baseUri = GlobalSetting.Instance.OutageEventsEndpoint;
			// UriBuilder parses the endpoint string, so a malformed setting throws here before any
			// request goes out.
			var uriBuilder = new System.UriBuilder(baseUri);

			var url = uriBuilder.ToString();

			return await _requestProvider.GetAsync<OutageEvents>(url, true);
		}

		public async Task<OutageStatusMicroResponse> GetOutageStatusForUsagePointAsync(string accountNumber, string usagePointId, bool useCache = true)
		{
			// The path is endpoint/account/Status/usage point; for example, account 123 and usage
			// point UP9 give base/123/Status/UP9.
			var baseUri = $"{GlobalSetting.Instance.OutageStatusForUsagePointEndpoint}/{accountNumber}/{"Status"}/{usagePointId}";
			var uriBuilder = new System.UriBuilder(baseUri);

			var url = uriBuilder.ToString();
			return await _requestProvider.GetAsync<OutageStatusMicroResponse>(url, useCache);
		}

		public async Task<OutageStatusesResponse> GetOutageStatusesAsync()
		{
			var baseUri = $"{GlobalSetting.Instance.OutageStatusesEndpoint}";
			var uriBuilder = new System.UriBuilder(baseUri);

			var url = uriBuilder.ToString();
			return await _requestProvider.GetAsync<OutageStatusesResponse>(url, true);
		}

		public async Task<bool> ReportAuthenticatedOutageAsync(string accountNumber, LegacyUsagePoint data, string phoneNumber)
		{
			// The data argument must be non-null, because the address, meter id and usage point id
			// are all read from it.
			var outageObj = new LegacyCreateOutageRequest();

			outageObj.CallbackPhoneNumber = phoneNumber;
			outageObj.CompleteAddress = data.CompleteAddress;
			outageObj.MeterId = data.MeterId;
			outageObj.UsagePointId = data.Id;
			// This request sets the numeric OutageType, while the guest report sets
			// OutageTypeCode.
			outageObj.OutageType = 0;

			var baseUri = $"{GlobalSetting.Instance.AuthenticatedOutageAccountNumberEndpoint}/{accountNumber}";
			var uriBuilder = new System.UriBuilder(baseUri);

			var url = uriBuilder.ToString();
			// The provider returns no body, only a bool that is passed straight back to the
			// caller.
			var task = await _requestProvider.NoContentReturningPostAsync(url, outageObj);

			return task;
		}

		/// <summary>
		/// Posts the address info as given and returns the provider's parsed verification response.
		/// </summary>
		public async Task<VerifyOutageAddressResponse> VerifyOutageReport(LegacyVerifyAddressInfo requestbody)
		{
			var baseUri = $"{GlobalSetting.Instance.OutageVerifyAddressEndpoint}";
			var uriBuilder = new System.UriBuilder(baseUri);

			var url = uriBuilder.ToString();
			return await _requestProvider.PostAsync<VerifyOutageAddressResponse>(url, requestbody);
		}

		public async Task<bool> ReportUnAuthenticatedOutageAsync(string sessionId, string addressId, string phoneNumber, string transactionId)
		{
			// No account number is involved; the address id, session id and transaction id
			// identify the report.
			var outageObj = new LegacyCreateOutageRequest();
			outageObj.CallbackPhoneNumber = phoneNumber;
			outageObj.OutageTypeCode = "AOUT";
			outageObj.AddressID = addressId;
			outageObj.SessionId = sessionId;
			outageObj.TransactionId = transactionId;

			var baseUri = $"{GlobalSetting.Instance.ReportUnAuthenticatedEndPoint}";
			var uriBuilder = new System.UriBuilder(baseUri);

			var url = uriBuilder.ToString();
			var task = await _requestProvider.NoContentReturningPostAsync(url, outageObj);

			return task;
		}

		public Task<bool> SubscribeToNotificationsWithDeviceLocationIDAsync(string deviceLocationId, string emailAddress, string phoneNumber)
		{
			throw new System.NotImplementedException();
		}

		public Task<OutageNotificationSubscriptionResponse> SubscribeToNotificationsWithEventIdAsync(string outageEventID, string emailAddress, string phoneNumber)
		{
			throw new System.NotImplementedException();
		}
	}
}
