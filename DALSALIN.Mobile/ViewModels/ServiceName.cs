/*
 * Holds one display name, the item type of the summary page's bindable services list.
 */
namespace DALSALIN.Mobile.ViewModels
{
    public class ServiceName
    {
        public string Name { get; set; }
    }
}
