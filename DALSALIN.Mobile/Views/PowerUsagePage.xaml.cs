/*
 * Renders HTML built from a template filled with the given auth request into the page's web view,
 * and sets the shared view model's IsActivityInProgress flag while a navigation starts and clears
 * it when the navigation ends.
 */
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Resx;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Utilities;

namespace DALSALIN.Mobile.Views
{
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class PowerUsagePage : BaseContentPage
  {
    protected IAppSettings Settings => App.Locator.Settings;
    public PowerUsagePage(WebViewAuthRequest webViewAuthRequest)
    {
      InitializeComponent();
      // The request becomes the template's Model, so the generated HTML is built from its values.
      var oPowerPageTemplate = new oPowerPageTemplate { Model = webViewAuthRequest};
      Title = AppResources.PowerUsagePageTitle;
      webViewHtml.Html = oPowerPageTemplate.GenerateString();
     
      BindingContext = App.Locator.ExtendedViewModelBase;
    }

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
