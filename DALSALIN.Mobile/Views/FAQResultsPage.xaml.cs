/*
 * Shows FAQ results for the subject passed to the constructor, binding the page to the view model
 * taken from App.Locator. Each search bar edit either runs a search on the view model or resets
 * its content.
 */
using System;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQResultsPage : BaseContentPage
    {
        FAQResultsPageViewModel FAQResultsPageVM { get; set; }

        public FAQResultsPage(String Subject)
        {
            InitializeComponent();
            CurrentNavIcon = NavigationBarIconType.None;
            FAQResultsPageVM = App.Locator.FAQResultsPageViewModel;
            FAQResultsPageVM.Subject = Subject;
            // Runs after Subject is assigned, so the reset happens with the new subject in place.
            FAQResultsPageVM.ResetContent();
            BindingContext = FAQResultsPageVM;
        }

        private void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if(FAQResultsPageVM != null)
            {
                // Searches only from two characters up: "a" resets the content and hides the
                // results label, while "ab" searches.
                if(!string.IsNullOrEmpty(searchBar.Text) && searchBar.Text.Length > 1)
                {
                    FAQResultsPageVM.SearchText = searchBar.Text;
                    FAQResultsPageVM.Search();
                    SearchResultsLabel.IsVisible = true;
                }
                else
                {
                    FAQResultsPageVM.ResetContent();
                    SearchResultsLabel.IsVisible = false;
                }
            }
        }
    }
}
