/*
 * Holds the list of premises models read from a premises response.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class GetPremisesResponse
    {
        public List<PremisesModel> premises { get; set; }
    }
}
