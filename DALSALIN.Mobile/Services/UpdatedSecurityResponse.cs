/*
 * Holds a list of SetSecurityModel results.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class UpdatedSecurityResponse
    {
        public List<SetSecurityModel> response { get; set; }
    }
}
