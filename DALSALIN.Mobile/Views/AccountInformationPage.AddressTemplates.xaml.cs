/*
 * Builds the row templates for picking a mailing address on the account page: one for the
 * validated address, one for the address as entered. Both go through CreateAddressCell, which
 * makes a tappable cell whose label is bound to the given address property and coloured from
 * shared resources.
 */
using System;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.Controls;
using Xamarin.Essentials;

namespace DALSALIN.Mobile.Views
{
    public partial class AccountInformationPage : BaseContentPage
    {
        /// <summary>
        /// The expression body runs on every read, so each access returns a new DataTemplate; a
        /// null height leaves the label sized by its layout.
        /// </summary>
        private DataTemplate ValidatedAddressTemplate =>
            new DataTemplate(() => CreateAddressCell(ValidatedAddressSelected, "FormattedmailingAddress", null));

        /// <summary>
        /// The entered address row fixes the label height at 50.
        /// </summary>
        private DataTemplate NonValidatedAddressTemplate =>
            new DataTemplate(() => CreateAddressCell(NonValidatedAddressSelected, "FormattedEnteredmailingAddress", 50d));

        private ViewCell CreateAddressCell(EventHandler tapped, string bindingPath, double? heightRequest)
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += tapped;

            var addressLabel = new Label
            {
                Margin = new Thickness(0d, 0d),
                AutomationId = "LabelSelectAddressAid",
                TextColor = GetDefaultTextColor(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            if (heightRequest.HasValue)
            {
                addressLabel.HeightRequest = heightRequest.Value;
            }
            addressLabel.SetBinding(Label.TextProperty, new Binding(bindingPath));

            var layout = new StackLayout();
            // The tap handler sits on the StackLayout, not the label, so the whole cell area
            // responds.
            layout.GestureRecognizers.Add(tapGesture);
            layout.Children.Add(addressLabel);

            return new ViewCell { View = layout };
        }

        private Color GetDefaultTextColor()
        {
            // The page's own resources are checked first, so a page-level DefaultTextColor
            // overrides the application-wide one.
            if (Resources != null && Resources.TryGetValue("DefaultTextColor", out var value))
            {
                return (Color)value;
            }
            return (Color)Application.Current.Resources["DefaultTextColor"];
        }
    }
}
