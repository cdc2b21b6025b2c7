/*
 * Resolves T through Xamarin.Forms' DependencyService, always returning the shared global
 * instance.
 */
namespace DALSALIN.Mobile.Services
{
    public class DependencyService : IDependencyService
    {
        public T Get<T>( ) where T : class
        {
            return Xamarin.Forms.DependencyService.Get<T>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
        }
    }
}
