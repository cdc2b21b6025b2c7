using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// To Expose Premise Installation Information
    /// </summary>
    public class PremiseInstallation
    {
        /// <summary>
        /// Installations starts empty, so it is not null after construction.
        /// </summary>
        public PremiseInstallation()
        {
            Installations = new List<Installation>();
        }      
        
        public long PremiseId { get; set; }

        /// <summary>
        /// Nullable, so a missing fee stays distinct from zero.
        /// </summary>
        public decimal? ReconnectFee { get; set; }

        public string PremiseType { get; set; }

        /// <summary>
        /// To determine if We have StormModeCheck
        /// </summary>
        public string StormModeAct { get; set; }

        /// <summary>
        /// To determine if the customer is eligible for moving in
        /// </summary>
        public bool IneligibleForMovein { get; set; }
        public AddressInfo ServiceAddress { get; set; }
        public List<Installation> Installations { get; set; }
    }
}
