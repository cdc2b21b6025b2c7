/*
 * Contract that turns search text into possibly several Xamarin.Forms.Maps positions,
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace DALSALIN.Mobile.Services.GeoCoder
{
    public interface IGeoCoder
    {
        Task<IEnumerable<Position>> GetPositionForAddressAsync(string searchText);
    }
}
