/*
 * Shows a web page from a given address inside the app and keeps the view hidden while it loads.
 * Navigation events turn the shared view model's busy flag on and off. When loading ends, a script
 * removes the page's header and footer, and then the view is shown.
 */
using System;
using DALSALIN.Mobile.Models;
using Xamarin.Forms;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Views
{
    public partial class FAQWebViewPage : ContentPage
    {
        protected IAppSettings Settings { get { return App.Locator.Settings; } }

        public FAQWebViewPage(string url)
        {
            InitializeComponent();
            Title = AppResources.FAQWebViewTitle;

            webView.Source = url;
            // The view stays hidden until webOnEndNavigating runs, after the header and footer
            // removal has been requested.
            webView.IsVisible = false;

            BindingContext = App.Locator.ExtendedViewModelBase;

        }

        private void hideUnneededHTMLComponenets()
        {
            webView.EvaluateJavaScriptAsync("$('header').remove();$('footer').remove();");
        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            (BindingContext as ExtendedViewModelBase).IsActivityInProgress = true;
        }

        private void webOnEndNavigating(Object sender, WebNavigatedEventArgs e)
        {
            (BindingContext as ExtendedViewModelBase).IsActivityInProgress = false;
            hideUnneededHTMLComponenets();
            webView.IsVisible = true;
        }
    }
}
