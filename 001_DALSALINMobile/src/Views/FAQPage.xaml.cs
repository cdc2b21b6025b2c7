using System;
using DALSALIN.Mobile.Converters.ValueConverters;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Services;
using static DALSALIN.Mobile.Controls.AccordionSectionView;
using DALSALIN.Mobile.Controls;

namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQPage : BaseContentPage
    {
		System.Threading.Timer timer;
		
		private FAQPageViewModel FAQPageVM {set;get;}

		private int idleSearchTime = 500;
		public FAQPage()
		{
			InitializeComponent();
			CurrentNavIcon = Enums.NavigationBarIconType.None;
			FAQPageVM = App.Locator.FAQPageViewModel;
			FAQPageVM.ResetContent();
			this.BindingContext = FAQPageVM;
		}

        protected async override void OnAppearing()
        {

        }

        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			if (timer!=null)
			{ 
				timer.Dispose();
				timer = null;
			}
			string searchText = e.NewTextValue;

            timer = new System.Threading.Timer(new System.Threading.TimerCallback((state) =>
            {
                TimerElapsed(searchText);
            }), null, idleSearchTime, -1); // fire only once
        }

        private void TimerElapsed(string searchText)
		{
			try 
			{
				if (FAQPageVM != null)
				{
					if (searchText != "" && searchText.Length > 1)
					{
						FAQPageVM.SearchText = searchText;
						FAQPageVM.Search();
						Device.BeginInvokeOnMainThread(() => { SearchResultsLabel.IsVisible = true; });
					}
					else
					{
						FAQPageVM.ResetContent();
						Device.BeginInvokeOnMainThread(() => { SearchResultsLabel.IsVisible = false; });
					}
				}
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
			}
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "TimerElapsed");
            }
        }
	}
}
