/*
 * Builds the row template for a bill's charges: each row shows the charge type on the left and the
 * amount, right-aligned, on the right. Styles and the amount converter are looked up by key
 * through a helper that checks the page's resources before the application's. A key found in
 * neither place yields null, so the label keeps its default style or the amount is shown
 * unconverted.
 */
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
    public partial class DetailedBillPage : BaseContentPage
    {
        private DataTemplate CreateBillChargeTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own grid and
            // labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid { HeightRequest = 20d };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star weights 6 and 4 split the row 60/40; on a 300-unit width that gives 180 for
                // the type and 120 for the amount.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6d, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4d, GridUnitType.Star) });

                var chargeTypeLabel = new Label
                {
                    AutomationId = "ChargeTypeAID",
                    Margin = new Thickness(10d, 0d, 0d, 0d)
                };
                chargeTypeLabel.SetBinding(Label.TextProperty, "ChargeType");
                chargeTypeLabel.Style = FindResource("BillSummaryContentStyle") as Style;
                Grid.SetRow(chargeTypeLabel, 0);
                Grid.SetColumn(chargeTypeLabel, 0);
                grid.Children.Add(chargeTypeLabel);

                var amountLabel = new Label { AutomationId = "ChargeAmountAID" };
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: FindResource("precisionConverter") as IValueConverter));
                amountLabel.Style = FindResource("BillSummaryContentStyle") as Style;
                Grid.SetRow(amountLabel, 0);
                Grid.SetColumn(amountLabel, 1);
                amountLabel.HorizontalOptions = LayoutOptions.End;
                grid.Children.Add(amountLabel);

                return new ViewCell { View = grid };
            });
        }

        private object FindResource(string key)
        {
            // Checking the page first lets a page-level entry override an application-level entry
            // with the same key.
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
