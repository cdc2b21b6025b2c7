/*
 * Debounces the FAQ search box: each text change disposes any pending one-shot timer and starts a
 * new one, so only text left unchanged for the idle delay reaches the view model. When a timer
 * fires on a thread-pool thread, text of two or more characters runs a search and shows the
 * results label, while shorter text resets the content and hides it; label changes go back to the
 * main thread.
 */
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

		/// <summary>
		/// Idle delay in milliseconds; typing "ab" then pausing searches once, 500 ms after the
		/// "b".
		/// </summary>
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
			// Atomically takes out and disposes the previous timer, so an earlier keystroke's
			// search is dropped.
			System.Threading.Interlocked.Exchange(ref timer, null)?.Dispose();
			string searchText = e.NewTextValue;

            System.Threading.Timer newTimer = null;
            newTimer = new System.Threading.Timer(new System.Threading.TimerCallback((state) =>
            {
                TimerElapsed(searchText);
                // Clears the field only if it still holds this timer, so a newer keystroke's timer
                // is kept.
                System.Threading.Interlocked.CompareExchange(ref timer, null, newTimer);
                newTimer?.Dispose();
            }), null, idleSearchTime, -1); // fire only once
            timer = newTimer;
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
			}
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "TimerElapsed");
            }
        }
	}
}
