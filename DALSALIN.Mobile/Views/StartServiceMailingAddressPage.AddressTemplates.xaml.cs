/*
 * Builds the row templates for the mailing address page's two address lists, the validated
 * suggestion and the address as entered. Both go through one builder, which binds a label to a
 * given property path and sends taps on the row to a given handler. Colours come from page
 * resources first and then from application resources; a missing colour leaves the control's
 * default.
 */
using System;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
    public partial class StartServiceMailingAddressPage : BaseContentPage
    {
        // Row template for the address suggested by validation.
        private DataTemplate CreateValidatedAddressTemplate()
        {
            return CreateAddressTemplate("FormattedmailingAddress", ValidatedAddressSelected);
        }

        // Row template for the address as the customer entered it.
        private DataTemplate CreateNonValidatedAddressTemplate()
        {
            return CreateAddressTemplate("FormattedEnteredmailingAddress", NonValidatedAddressSelected);
        }

        /// <summary>
        /// The factory runs once per list row. Each row is a StackLayout that holds a label bound
        /// to addressPath and a thin separator. The tap recognizer sits on that StackLayout, so the
        /// handler receives the StackLayout as sender, which is the type PerformUIUpdates casts it
        /// to.
        /// </summary>
        private DataTemplate CreateAddressTemplate(string addressPath, EventHandler tapped)
        {
            return new DataTemplate(() =>
            {
                var addressLabel = new Label
                {
                    Margin = new Thickness(0, 0),
                    AutomationId = "LabelSelectAddressAid",
                    HeightRequest = 50,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The pattern match also covers a null lookup or a value that is not a Color, and
                // the label then keeps its default text colour.
                if (LookupResource("DefaultTextColor") is Color textColor)
                {
                    addressLabel.TextColor = textColor;
                }
                addressLabel.SetBinding(Label.TextProperty, addressPath);

                var separator = new BoxView
                {
                    HeightRequest = 0.5
                };
                if (LookupResource("SeperatorColor") is Color separatorColor)
                {
                    separator.BackgroundColor = separatorColor;
                }

                var tapRecognizer = new TapGestureRecognizer();
                tapRecognizer.Tapped += tapped;

                var layout = new StackLayout();
                layout.GestureRecognizers.Add(tapRecognizer);
                layout.Children.Add(addressLabel);
                layout.Children.Add(separator);

                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// A key in the page's Resources hides the same key in Application.Current.Resources. Null
        /// is returned when neither dictionary has the key, and callers test for that with an
        /// is-pattern.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
