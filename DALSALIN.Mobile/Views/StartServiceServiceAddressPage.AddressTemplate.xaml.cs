/*
 * Handles the service address list's rows. The template puts a tap recognizer on each row, and the
 * tap handler moves the highlight from the previously tapped row to the new one. It also enables
 * the Next button, stores the row's FormattedServiceAddress on the view model and scrolls to the
 * page's last element. It shares previousCell and the view model field with the main page file.
 */
using System;
using System.Linq;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceServiceAddressPage : BaseContentPage
    {
        /// <summary>
        /// If the suggestion drop-down is open, the first address entry loses focus before the row
        /// is selected.
        /// </summary>
        private async void OnAddressTapped(object sender, EventArgs e)
        {
            if (startServiceServiceAddressPage.IsAddressSuggestionsShowing)
            {
                ServiceAddressLineOneEntryField.Unfocus();
            }

            // Next stays enabled until ResetPreviouslySelectedListItem disables it again.
            nextButton.IsEnabled = true;

            if (previousCell != null)
            {
                previousCell.BackgroundColor = Color.Transparent;
                var previousLabel = previousCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
                if (previousLabel != null)
                {
                    previousLabel.FontAttributes = FontAttributes.None;
                    previousLabel.TextColor = (Color)Resources["DefaultTextColor"];
                }
            }

            var selectedCell = (StackLayout)sender;
            selectedCell.BackgroundColor = (Color)Resources["AddressSelectedBackgroundColor"];

            var selectedLabel = selectedCell.Children.FirstOrDefault(q => q.GetType() == typeof(Label)) as Label;
            if (selectedLabel != null)
            {
                selectedLabel.FontAttributes = FontAttributes.Bold;
                selectedLabel.TextColor = (Color)Resources["AddressSelecctedTextColor"];
            }

            previousCell = selectedCell;

            // The ViewCell parent's BindingContext is the row item. An item of any other type is
            // stored as null.
            var selectedAddress = selectedCell.Parent.BindingContext as FormattedServiceAddress;
            startServiceServiceAddressPage.SelectedAddress = selectedAddress;

            // ScrollToPosition.End aligns lastElementOnPage with the bottom of the scroll view.
            await scrollServiceAddress.ScrollToAsync(lastElementOnPage, ScrollToPosition.End, true);
        }

        /// <summary>
        /// The tap recognizer goes on the container StackLayout, so OnAddressTapped receives that
        /// container as sender. TailTruncation keeps a long address on one line.
        /// </summary>
        private DataTemplate CreateAddressItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var addressTapGesture = new TapGestureRecognizer();
                addressTapGesture.Tapped += OnAddressTapped;

                var addressLabel = new Label
                {
                    Margin = new Thickness(15, 0, 15, 0),
                    AutomationId = "LabelSelectAddressAid",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                addressLabel.SetBinding(Label.TextProperty, "FormattedAddress");

                var addressContainer = new StackLayout();
                addressContainer.GestureRecognizers.Add(addressTapGesture);
                addressContainer.Children.Add(addressLabel);

                return new ViewCell { View = addressContainer };
            });
        }
    }
}
