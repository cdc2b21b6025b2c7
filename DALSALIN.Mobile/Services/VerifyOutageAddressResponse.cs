/*
 * Address list returned by IOutageService.GetAddressesAsync.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class VerifyOutageAddressResponse
    {
        public List<LegacyVerifyAddressInfo> Addresses { get; set; }
    }
}
