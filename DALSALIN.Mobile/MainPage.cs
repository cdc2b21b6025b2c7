/*
 * Builds the app's tabbed root page with Home, My Bill, Outages, My Account and Rebates tabs in
 * that fixed order, titled from localized resources. The page's own Title follows whichever tab is
 * selected.
 */
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;

namespace DALSALIN.Mobile
{
    public class MainPage : TabbedPage
    {
        public MainPage()
        {
            Page HomePageContainer, BillPageContainer, OutagesPageContainer, AccountPageContainer, RebatesPageContainer = null;

            // On iOS each tab is wrapped in its own NavigationPage, giving every tab a separate
            // navigation stack and bar; other platforms add the pages directly.
            if (Device.RuntimePlatform == Device.iOS)
            {
                HomePageContainer = new NavigationPage(new HomePage()) { Title = AppResources.Home };
                BillPageContainer = new NavigationPage(new MyBillPage()) { Title = AppResources.MyBillString };
                OutagesPageContainer = new NavigationPage(new OutagesPage()) { Title = AppResources.OutagesString };
                AccountPageContainer = new NavigationPage(new MyAccountPage()) { Title = AppResources.MyAccountString };
                RebatesPageContainer = new NavigationPage(new RebatesPage()) { Title = AppResources.RebatesString };
            }
            else
            {
                HomePageContainer = new HomePage() { Title = AppResources.Home };
                BillPageContainer = new MyBillPage() { Title = AppResources.MyBillString };
                OutagesPageContainer = new OutagesPage() { Title = AppResources.OutagesString };
                AccountPageContainer = new MyAccountPage() { Title = AppResources.MyAccountString };
                RebatesPageContainer = new RebatesPage() { Title = AppResources.RebatesString };
            }


            Children.Add(HomePageContainer);
            Children.Add(BillPageContainer);
            Children.Add(OutagesPageContainer);
            Children.Add(AccountPageContainer);
            Children.Add(RebatesPageContainer);

            // Sets the initial title to the first tab's, since OnCurrentPageChanged has not yet
            // fired.
            Title = Children[0].Title;
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // Falls back to an empty string when no tab is current or the tab has no title.
            Title = CurrentPage?.Title ?? string.Empty;
        }
    }


}
