using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IDalsalinNavigationService
    {
        /// <summary>
        /// The name or unique identifer of the page to which DALSALIN is currently in navigation
        /// </summary>
        string CurrentPageKey { get; }

        NavigationPage NavigationPage { get; }

        Task GoBackAsync();

        Task NavigateToAsync(string pageKey);

        /// <summary>
        /// parameter is handed to the page being opened.
        /// </summary>
        Task NavigateToAsync(string pageKey, object parameter);

        /// <summary>
        /// Maps a page key to its number.
        /// </summary>
        int GetPageNumberForKey(string pageKey);
    }
}
