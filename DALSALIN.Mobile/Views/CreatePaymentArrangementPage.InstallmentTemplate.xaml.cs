/*
 * Builds the cell template for the payment-arrangement list, where each row becomes a two-column,
 * three-row grid. The top row holds a full-width heading. The middle row places an editable date
 * picker with a dropdown icon and an editable amount entry in the same cells as read-only date and
 * amount labels. The bottom row is a thin divider. The picker, icon and entry start hidden, so at
 * first only the labels show. The picker and entry route focus and completion events to the page's
 * own handlers.
 */
using DALSALIN.Mobile.Controls;

using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class CreatePaymentArrangementPage : BaseContentPage
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs once for each cell the list creates, so every row gets its
            // own controls, bindings and event subscriptions.
            return new DataTemplate(() =>
            {
                // Column 0 takes all remaining width (star) and column 1 sizes to the amount. Rows
                // are heading, value row and divider.
                var dateSelector = new Grid()
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    ColumnDefinitions =
                    {
                     new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                     new ColumnDefinition { Width = GridLength.Auto },
                    },

                    RowDefinitions =
                      {
                         new RowDefinition { Height = GridLength.Auto },
                         new RowDefinition { Height = GridLength.Auto },
                         new RowDefinition { Height = GridLength.Auto }
                      }
                };

                var labelInstallment = new Label();
                labelInstallment.AutomationId = "ListPayment_AutoId";
                labelInstallment.Style = (Style)App.Current.Resources["PaymentArrangementListViewLabelStyle"];
                labelInstallment.HorizontalOptions = LayoutOptions.Fill;
                // Binds to the row item's "heading" property.
                labelInstallment.SetBinding(Label.TextProperty, new Binding("heading"));
                dateSelector.Children.Add(labelInstallment, 0, 0);
                Grid.SetRow(labelInstallment, 0);
                Grid.SetColumn(labelInstallment, 0);
                // Spanning both columns lets the heading use the full row width instead of only
                // the star column.
                Grid.SetColumnSpan(labelInstallment, 2);


                var picDateSelection = new CustomPickerWithBottomBorder();
                picDateSelection.StyleId = "picDateSelection";
                picDateSelection.IsVisible = false;
                picDateSelection.AutomationId = "PickerPayment_AutoId";
                picDateSelection.Style = (Style)App.Current.Resources["PaymentArrangementListViewPickerStyle"];
                picDateSelection.HeightRequest = 48;
                Grid.SetRow(picDateSelection, 1);
                Grid.SetColumn(picDateSelection, 0);
                // The choices come from the row's "Date" collection. The two-way SelectedItem
                // binding below writes the user's pick back to "SelectedDate", which the read-only
                // date label also shows.
                picDateSelection.SetBinding(Picker.ItemsSourceProperty, new Binding("Date"));
                picDateSelection.Unfocused += picDateSelection_Unfocused;
                picDateSelection.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedDate", BindingMode.TwoWay));
                dateSelector.Children.Add(picDateSelection);

                var dropDown = new Image();
                dropDown.AutomationId = "ImagePayment_AutoId";
                dropDown.IsVisible = false;
                dropDown.Style = (Style)App.Current.Resources["ContactUsDropDownIconStyle"];
                // The margins differ per platform. On Android a negative top margin shifts the
                // icon up by 20, while iOS uses a bottom margin of 7 instead.
                dropDown.Margin = new OnPlatform<Thickness>
                {
                    Android = new Thickness(5, -20, 13, 0),
                    iOS = new Thickness(5, 0, 13, 7),
                };
                // The icon shares row 1, column 0 with the picker and is end-aligned, so it
                // overlays the picker's right edge.
                Grid.SetRow(dropDown, 1);
                Grid.SetColumn(dropDown, 0);
                dropDown.HorizontalOptions = LayoutOptions.End;
                dateSelector.Children.Add(dropDown);

                var entryPaymentAmount = new CustomEntryWithBottomBorder();
                entryPaymentAmount.IsVisible = false;
                entryPaymentAmount.AutomationId = "EntryPayment_AutoId";
                entryPaymentAmount.Style = (Style)App.Current.Resources["PaymentArrangementListViewEntryStyle"];
                entryPaymentAmount.Completed += Entry_Completed;
                entryPaymentAmount.Unfocused += Entry_Unfocused;
                // Both platforms get End, so the entry sits at the bottom of row 1.
                entryPaymentAmount.VerticalOptions = new OnPlatform<LayoutOptions>
                {
                    Android = LayoutOptions.End,
                    iOS = LayoutOptions.End,
                };
                Grid.SetColumn(entryPaymentAmount, 1);
                Grid.SetRow(entryPaymentAmount, 1);
                entryPaymentAmount.HorizontalOptions = LayoutOptions.End;
                entryPaymentAmount.HorizontalTextAlignment = TextAlignment.End;
                // Two-way binding writes typed text straight back to "Amount", and the numeric
                // keyboard below limits what users type on screen.
                entryPaymentAmount.SetBinding(Entry.TextProperty, new Binding("Amount", BindingMode.TwoWay));
                entryPaymentAmount.Keyboard = Keyboard.Numeric;
                dateSelector.Children.Add(entryPaymentAmount);


                var labelInstallmentDate = new Label();
                labelInstallmentDate.StyleId = "lblInstallmentDate";
                labelInstallmentDate.AutomationId = "InstallmentDateLabel_AutoId";
                labelInstallmentDate.Style = (Style)App.Current.Resources["PaymentArrangementListViewPickerStyle"];
                labelInstallmentDate.HeightRequest = 30;
                Grid.SetRow(labelInstallmentDate, 1);
                Grid.SetColumn(labelInstallmentDate, 0);
                // Occupies the same cell as the picker and mirrors "SelectedDate" one-way.
                labelInstallmentDate.SetBinding(Label.TextProperty, new Binding("SelectedDate"));
                dateSelector.Children.Add(labelInstallmentDate);


                var labelInstallmentAmount = new Label();
                labelInstallmentAmount.StyleId = "lblInstallmentAmount";
                Grid.SetRow(labelInstallmentAmount, 1);
                Grid.SetColumn(labelInstallmentAmount, 1);
                labelInstallmentAmount.AutomationId = "PaymentLabel_AutoId";
                // One-way display of the same "Amount" the entry edits, placed in the entry's
                // cell.
                labelInstallmentAmount.SetBinding(Label.TextProperty, new Binding("Amount"));
                labelInstallmentAmount.Style = (Style)App.Current.Resources["PaymentArrangementListViewEntryStyle"];
                labelInstallmentAmount.HorizontalOptions = LayoutOptions.End;
                labelInstallmentAmount.HorizontalTextAlignment = TextAlignment.End;
                labelInstallmentAmount.HeightRequest = 30;
                dateSelector.Children.Add(labelInstallmentAmount);


                // A 1-unit-high grey line across both columns in the last row separates
                // consecutive installments.
                var boxView = new BoxView();
                Grid.SetRow(boxView, 2);
                Grid.SetColumnSpan(boxView, 2);
                boxView.HeightRequest = 1;
                boxView.BackgroundColor = (Color)App.Current.Resources["GlobalGreyColor"];
                dateSelector.Children.Add(boxView);

                // Wrapping the grid in a ViewCell is what the list's DataTemplate expects as the
                // created item.
                return new ViewCell { View = dateSelector };
            });
        }
    }
}
