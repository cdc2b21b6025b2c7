/*
 * Looks up map positions for an address with the Xamarin.Forms.Maps Geocoder after trimming the
 * text; any exception, including one from a null search text, yields null rather than a list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.Services.GeoCoder
{
    public class GeoCode : IGeoCoder
    {
        public async Task<IEnumerable<Position>> GetPositionForAddressAsync(string searchText)
        {
            try
            {
                return await new Geocoder().GetPositionsForAddressAsync(searchText.Trim());
            }
            catch (Exception) { return null; }
        }
    }
}
