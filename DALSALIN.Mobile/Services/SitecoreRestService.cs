/*
 * Wraps the request provider with one GET per Sitecore query. Each URL is built by appending a
 * GlobalSetting query string to the shared Sitecore base endpoint, and the response is
 * deserialized into SitecoreDTO. Every method logs an exception to telemetry and returns null
 * instead of throwing, which is why SitecoreContentService checks each result for null before
 * mapping it.
 */
using System;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models.Sitecore;

namespace DALSALIN.Mobile.Services
{
    public class SitecoreRestService : ISitecoreRestService
    {
        private IRequestProvider requestProvider;

        public SitecoreRestService(IRequestProvider requestProvider, ICache cache)
        {
            this.requestProvider = requestProvider;
        }

        public async Task<SitecoreDTO> GetSitecoreContentFromServerAsync(string itemID)
        {
            try
            {
                // False is passed as the second GetAsync argument, the position
                // NotificationService fills with its useCache flag.
                return await requestProvider.GetAsync<SitecoreDTO>(GlobalSetting.Instance.SitecoreBaseEndpoint + GlobalSetting.Instance.SitecoreAPIQuery, false);
            }
            catch(Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(GetSitecoreContentFromServerAsync));
                return null;
            }
        }

        public async Task<SitecoreDTO> GetSitecoreOutageMapFromServerAsync()
        {
            try
            {
                // SitecoreContentService calls this query from both the full content load and the
                // storm loader.
                return await requestProvider.GetAsync<SitecoreDTO>(GlobalSetting.Instance.SitecoreBaseEndpoint + GlobalSetting.Instance.SitecoreOutageMapAPIQuery, false);
            }
            catch(Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(GetSitecoreOutageMapFromServerAsync));
                return null;
            }
        }

        public async Task<SitecoreDTO> GetSitecoreOmsOutageFromServerAsync()
        {
            try
            {
                // SitecoreContentService reads only the first Text item from this query's results.
                return await requestProvider.GetAsync<SitecoreDTO>(GlobalSetting.Instance.SitecoreBaseEndpoint + GlobalSetting.Instance.SitecoreOmsOutageAPIQuery, false);
            }
            catch (Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(GetSitecoreOmsOutageFromServerAsync));
                return null;
            }

        }

        public async Task<SitecoreDTO> GetSitecorePaymentArrangementContentFromServerAsync()
        {
            try
            {
                // From this query, only the PA Schedule Selector items reach the merged model's
                // PaymentArrangementItem.
                return await requestProvider.GetAsync<SitecoreDTO>(GlobalSetting.Instance.SitecoreBaseEndpoint + GlobalSetting.Instance.SitecorePaymentArrangementAPIQuery, false);
            }
            catch(Exception e)
            {
                App.Telemetry.Error(e, GetType(), nameof(GetSitecorePaymentArrangementContentFromServerAsync));
                return null;
            }
        }
    }
}
