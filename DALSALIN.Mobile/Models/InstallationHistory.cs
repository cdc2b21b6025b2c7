/*
 * Wraps a list of InstallationHistoryItem entries.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Installation History
    /// </summary>
    public class InstallationHistory
    {
        public InstallationHistory()
        {
            // Initialized empty so an instance without any items still has a list that is not
            // null.
            Installations = new List<InstallationHistoryItem>();
        }

        public List<InstallationHistoryItem> Installations { get; set; }
    }
}
