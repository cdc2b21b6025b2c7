using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Interfaces
{
    /// <summary>
    /// Drives the outage banner. Attach and detach must be paired, as with the appearing and
    /// disappearing calls.
    /// </summary>
    public interface IOutageNotificationsViewModel
    {
        /// <summary>
        /// We should use this to reload the page or perform request based on show notifications button toggle.
        /// </summary>
        ExtendedViewModelBase CurrentPageViewModel { get; set; }

        ObservableCollection<OutageNotificationInfo> OutagesNotifications { get; set; }

        bool CanShowParentView { get; set; }

        Task CurrentPageOnAppearingAsync(ExtendedViewModelBase currentPageViewModel);
        void CurrentPageOnDisappearing();

        /// <summary>
        /// Pair with DetachNotificationsEventHandler.
        /// </summary>
        void AttacheNotificationsEventHandler();
        void DetachNotificationsEventHandler();
        void OnNotificationsChanged(object sender, OutageNotificationEventArgs args);
        /// <summary>
        /// Returns whether the timer was taken off.
        /// </summary>
        bool UnRegisterOutagesNotificationsTimer();
        Task CheckingForUpdatedETRAsync();

        void UpdateParentViewVisibility();
    }
}
