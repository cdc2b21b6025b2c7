/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace DALSALIN.Mobile.Controls
{
    public class CustomNavigationPage
    {
        public CustomNavigationPage()
        {
        }
    }
}
