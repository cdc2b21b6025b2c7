using System.Threading.Tasks;

namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// The caller learns only whether the launch worked, not why it failed.
    /// </summary>
    public interface IAppHandler
    {
        /// <summary>
        /// Launches the App and returns whether the launch was successful or not
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        Task<bool> LaunchApp(string uri);
    }
}
