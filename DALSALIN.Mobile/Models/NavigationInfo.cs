namespace DALSALIN.Mobile.Models
{
    /// <summary>
    /// Add any properties for a generic navigation bar model here.
    /// </summary>
    public class NavigationInfo
    {
        /// <summary>
        /// Where to go after the navigation has completed.
        /// </summary>
        public string DestinagePage { get; set; }
        /// <summary>
        /// <see cref="Enums.NavigationBarIconType"/>
        /// </summary>
        public Enums.NavigationBarIconType SelectedBarIcon { get; set; }
    }
}
