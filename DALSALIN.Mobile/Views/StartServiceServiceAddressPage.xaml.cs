/*
 * Code-behind for the service address step of start service, bound to the
 * StartServiceServiceAddressViewModel from App.Locator. OnAppearing attaches the validation
 * behaviors to the four address entries and subscribes to the view model's reset and scroll
 * events, then awaits the view model's OnAppearingAsync. OnDisappearing clears those behaviors and
 * removes the two handlers. Picking an autocomplete suggestion fills the entries directly, and a
 * row tap is handled in the address template file.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.ViewModels;
using System.Linq;

namespace DALSALIN.Mobile.Views
{
    /// <summary>
    /// Provides a page for confirming/changing the service address on the start service flow.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartServiceServiceAddressPage : BaseContentPage
    {
        // View Models
        private StartServiceServiceAddressViewModel startServiceServiceAddressPage;
        /// <summary>
        /// The highlighted row of serviceAddressList, read and replaced by OnAddressTapped and
        /// restyled by ResetPreviouslySelectedListItem.
        /// </summary>
        private StackLayout previousCell;
        /// <summary>
        /// Initializes a new instance of the <see cref="StartServiceServiceAddressPage" /> class.
        /// </summary>
        public StartServiceServiceAddressPage ()
		{
			// Exceptions from InitializeComponent and the template setup are caught, so the view
			// model is still assigned below.
			try
			{
				InitializeComponent ();
				serviceAddressList.ItemTemplate = CreateAddressItemTemplate();
				CurrentNavIcon = Enums.NavigationBarIconType.MyAccount;
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}

            this.startServiceServiceAddressPage = App.Locator.StartServiceServiceAddressViewModel;
            this.BindingContext = startServiceServiceAddressPage;

            // Next starts disabled and is enabled only when a row is tapped.
            nextButton.IsEnabled = false;
        }

        /// <summary>
        /// Attach the behaviours and handlers, then call ViewModel.OnAppearingAsync().
        /// </summary>
        protected override async void OnAppearing()
        {
		    // Attach behaviors that will control validation
		    if (ServiceAddressLineOneEntryField.Behaviors.Count == 0)
		    {
		        // Each entry gets its behavior only when it has none, so OnAppearing running again
		        // cannot stack duplicate behaviors.
		        ServiceAddressLineOneEntryField.Behaviors.Add(ServiceAddressTextChangedBehaviour);    
		    }

            if (UnitEntryField.Behaviors.Count == 0)
            {
                UnitEntryField.Behaviors.Add(UnitTextChangedBehaviour);
            }

            if (CityEntryField.Behaviors.Count == 0)
            {
                CityEntryField.Behaviors.Add(CityTextChangedBehaviour);
            }

			if (ZipCodeEntryField.Behaviors.Count == 0)
            {
                ZipCodeEntryField.Behaviors.Add(ZipCodeTextChangedBehaviour);
            }

            // Removing the handler before adding it keeps exactly one subscription, even if
            // OnAppearing runs twice without OnDisappearing between.
            this.startServiceServiceAddressPage.ResetSelectedCellEvent -= ResetPreviouslySelectedListItem;
            this.startServiceServiceAddressPage.ResetSelectedCellEvent += ResetPreviouslySelectedListItem;

            this.startServiceServiceAddressPage.ScrollToValidatedVerifyAddressListView += ScrollToValidatedServiceAddressListView;

            // The handlers are attached before this call, so events the view model raises while it
            // loads reach the page.
            await startServiceServiceAddressPage.OnAppearingAsync();

        }



        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // clear out the behaviour list
            ServiceAddressLineOneEntryField.Behaviors.Clear();
            UnitEntryField.Behaviors.Clear();
            CityEntryField.Behaviors.Clear();
            ZipCodeEntryField.Behaviors.Clear();

            // These removals undo the subscriptions made in OnAppearing.
            this.startServiceServiceAddressPage.ResetSelectedCellEvent -= ResetPreviouslySelectedListItem;
            this.startServiceServiceAddressPage.ScrollToValidatedVerifyAddressListView -= ScrollToValidatedServiceAddressListView;
        }


        /// <summary>
        /// Raised by the view model. It disables Next and removes the highlight from the last
        /// tapped row. previousCell keeps its reference, so the next tap restyles that row again
        /// without harm.
        /// </summary>
        private void ResetPreviouslySelectedListItem(object sender, EventArgs args)
        {
            nextButton.IsEnabled = false;
            try
            {
                if (previousCell != null)
                {
                    // style the previous cell correctly
                    previousCell.BackgroundColor = Color.Transparent;

                    Label lbl = previousCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
                    if (lbl != null)
                    {
                        lbl.FontAttributes = FontAttributes.None;
                        lbl.TextColor = (Color)Resources["DefaultTextColor"];
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "ResetPreviouslySelectedListItem");
            }
        }


        /// <summary>
        /// The scroll waits 500 ms after the event and then aligns lastElementOnPage with the top
        /// of the scroll view.
        /// </summary>
        async void ScrollToValidatedServiceAddressListView(object sender, EventArgs e)
        {
            await Task.Delay(500);
            await scrollServiceAddress.ScrollToAsync(lastElementOnPage, ScrollToPosition.Start, true);
        }


        /// <summary>
        /// SelectedItemIndex is used as an index into SuggestedAddresses, so it must be within that
        /// list's range. Trim drops the space left when house is empty: house "" and street "Main
        /// St" give " Main St", then "Main St". The joined line is saved to lastAddress1Value
        /// before it is written to the entry, and the drop-down is then hidden.
        /// </summary>
        void ServiceAddressAutoCompleteDropDown_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            CloudSearchAddress EnteredAddress = startServiceServiceAddressPage.SuggestedAddresses[e.SelectedItemIndex];

            startServiceServiceAddressPage.lastAddress1Value = $"{EnteredAddress.house} {EnteredAddress.street}".Trim();
            ServiceAddressLineOneEntryField.Text = startServiceServiceAddressPage.lastAddress1Value;
            CityEntryField.Text = EnteredAddress.city;
            ZipCodeEntryField.Text = EnteredAddress.postal;
            UnitEntryField.Text = EnteredAddress.unit;
            startServiceServiceAddressPage.IsAddressSuggestionsShowing = false;
        }

    }
}
