/*
 * Fetches a premise's current installations and its installation history. Each method formats the
 * premise id into an endpoint template from GlobalSetting, builds the URI with UriBuilder, and
 * issues a GET through the injected request provider, passing the caller's useCache flag straight
 * through.
 */
using DALSALIN.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public class InstallationService : IInstallationService
    {
        private readonly IRequestProvider requestProvider;

        public InstallationService(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider;
        }

        public async Task<PremiseInstallation> GetPremiseInstallations(long premiseId, bool useCache = true)
        {
            string uri = new UriBuilder(string.Format(GlobalSetting.Instance.GetPremiseInstallationsEndpoint, premiseId)).ToString();
            return await requestProvider.GetAsync<PremiseInstallation>(uri, useCache);
        }

        public async Task<List<InstallationHistoryItem>> GetPremiseInstallationHistory(long premiseId, bool useCache = true)
        {
            string uri = new UriBuilder(string.Format(GlobalSetting.Instance.GetPremiseInstallationHistoryEndpoint, premiseId)).ToString();
            // Only the Installations list is unwrapped from the InstallationHistory envelope. A
            // null response yields null, not an empty list.
            return (await requestProvider.GetAsync<InstallationHistory>(uri, useCache))?.Installations;
        }
    }
}
