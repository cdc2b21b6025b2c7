/*
 * Shows the address list passed to the constructor through a view model taken from the app
 * locator, with the select button hidden until the user taps a row. A tap highlights that row,
 * restores the default style of the row tapped before it, shows the select button and stores the
 * tapped row's address as the view model's selected address.
 */
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
namespace DALSALIN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyNearByAddressPage : BaseContentPage
    {
        /// <summary>
        /// Last highlighted row, so the next tap can undo its styling; null until the first tap.
        /// </summary>
        StackLayout previousCell;        
        VerifyNearByAddressPageViewModel verifyNearByAddressPageViewModel;

        public VerifyNearByAddressPage(List<LegacyVerifyAddressInfo> addressList)
        {
            InitializeComponent();
            CurrentNavIcon = Enums.NavigationBarIconType.Outage;
            verifyNearByAddressPageViewModel = App.Locator.VerifyNearByAddressPageViewModel;
            verifyNearByAddressPageViewModel.IsSelectButtonVisible = false;
            this.BindingContext = verifyNearByAddressPageViewModel;
            verifyNearByAddressPageViewModel.AddressList = addressList;

        }
        
        void OnAddressTapped(object sender, System.EventArgs e)
        {
            if (previousCell != null)
            {
                previousCell.BackgroundColor = Color.Transparent;
                // Only the first direct Label child is restyled; a row without one only gets its
                // background reset.
                var lbl = previousCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
                if (lbl != null)
                {
                    lbl.FontAttributes = FontAttributes.None;
                    lbl.TextColor = (Color)Resources["DefaultTextColor"];
                }
            }

            // The handler must be attached to a StackLayout, otherwise this cast throws
            // InvalidCastException.
            var cell = (StackLayout)sender;
            cell.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];
            var label = cell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
            if (label != null)
            {
                label.FontAttributes = FontAttributes.Bold;
                label.TextColor = (Color)Resources["AddressSelecctedTextColor"];
            }    
            
            previousCell = cell;

            verifyNearByAddressPageViewModel.IsSelectButtonVisible = true;

            // The address comes from the parent's binding context; if that is not the mapper type,
            // SelectedAddress is set to null.
            var addressInfo = (cell.Parent as BindableObject).BindingContext as VerifyAddressInfoFormattedAddressMapper;
            verifyNearByAddressPageViewModel.SelectedAddress = addressInfo;
        }
    }
}
