/*
 * Request body carrying the security question entries and an update flag.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class UpdateSelectedSecurityRequest
    {
        public List<UpdateSecurityModel> request { get; set; }

        public bool update { get; set; }
    }
}
