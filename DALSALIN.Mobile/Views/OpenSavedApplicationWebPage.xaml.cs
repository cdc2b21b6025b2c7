/*
 * Shows a saved application in a web view. The HTML is generated from a template filled with the
 * given auth request. IsActivityInProgress on the bound ExtendedViewModelBase is true while the
 * web view is navigating.
 */
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services.DTO.Request;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSavedApplicationWebPage : BaseContentPage
    {
        public OpenSavedApplicationWebPage(WebViewAuthRequest webViewAuthRequest)
        {
            InitializeComponent();
            Title = AppResources.ManageApplicationInfoPageTitle;
            // The request becomes the template's Model, and the generated string is loaded as
            // inline HTML, not from a URL.
            webViewHtml.Html = new oPowerPageTemplate { Model = webViewAuthRequest }.GenerateString();

            BindingContext = App.Locator.ExtendedViewModelBase;
        }

        /// <summary>
        /// Set when navigation starts and cleared in webOnEndNavigating, so IsActivityInProgress is
        /// true for the span of each load.
        /// </summary>
        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            (BindingContext as ExtendedViewModelBase).IsActivityInProgress = true;
        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            (BindingContext as ExtendedViewModelBase).IsActivityInProgress = false;
        }
    }
}
