/*
 * Builds in code the row template for payments received on DetailedBillPage; the other part of
 * this partial class assigns it to PaymentsLstVw. Each row is a grid 20 units high, split 6:4,
 * with "Payment -" and the bound DateAppliedString on the left and AmountReceivedString aligned
 * right on the right. The label style is looked up by key, first in the page's resources and then
 * in the application's.
 */
namespace DALSALIN.Mobile.Views
{
	using DALSALIN.Mobile.Utilities;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailedBillPage : BaseContentPage
	{
		private const string SummaryContentStyleKey = "BillSummaryContentStyle";

		private DataTemplate CreatePaymentReceivedTemplate()
		{
			// The factory runs once for each row created, so the style lookup and every control
			// are made again for each cell.
			return new DataTemplate(() =>
			{
				var summaryStyle = FindSummaryContentStyle();

				var grid = new Grid { HeightRequest = 20d };
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// Star widths of 6 and 4 give the left column 60% and the right column 40% of the
				// row width.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });

				var paymentStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(10d, 0d, 0d, 0d)
				};
				Grid.SetRow(paymentStack, 0);
				Grid.SetColumn(paymentStack, 0);

				var paymentLabel = new Label
				{
					Text = "Payment -",
					Style = summaryStyle
				};
				paymentStack.Children.Add(paymentLabel);

				var dateLabel = new Label
				{
					AutomationId = "PaymentReceivedDateAID",
					Style = summaryStyle
				};
				dateLabel.SetBinding(Label.TextProperty, new Binding("DateAppliedString"));
				paymentStack.Children.Add(dateLabel);

				grid.Children.Add(paymentStack);

				var amountLabel = new Label
				{
					AutomationId = "PaymentReceivedAmountAID",
					Style = summaryStyle,
					HorizontalOptions = LayoutOptions.End
				};
				amountLabel.SetBinding(Label.TextProperty, new Binding("AmountReceivedString"));
				Grid.SetRow(amountLabel, 0);
				Grid.SetColumn(amountLabel, 1);
				grid.Children.Add(amountLabel);

				return new ViewCell { View = grid };
			});
		}

		private Style FindSummaryContentStyle()
		{
			// Returns null when the key is in neither dictionary or its value is not a Style; the
			// labels are then given a null Style.
			if (Resources != null && Resources.TryGetValue(SummaryContentStyleKey, out var pageStyle))
			{
				return pageStyle as Style;
			}

			if (Application.Current?.Resources != null
				&& Application.Current.Resources.TryGetValue(SummaryContentStyleKey, out var appStyle))
			{
				return appStyle as Style;
			}

			return null;
		}
	}
}
