/*
 * Declares reading the current CultureInfo and setting a new locale.
 */
using System.Globalization;

namespace DALSALIN.Mobile.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
