/*
 * List of verified service addresses, with an error code string.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class ServiceAddressResponse
    {
        public List<VerifyAddressResponse> ServiceAddresses { get; set; }

        public string ErrorCode { get; set; }
    }
}
