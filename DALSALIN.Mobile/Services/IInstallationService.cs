/*
 * Contract fetching a premise's installations and its installation history by long premise id,
 * with useCache defaulting to true.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    public interface IInstallationService
    {
        Task<PremiseInstallation> GetPremiseInstallations(long premiseId, bool useCache = true);
        Task<List<InstallationHistoryItem>> GetPremiseInstallationHistory(long premiseId, bool useCache = true);
    }
}
