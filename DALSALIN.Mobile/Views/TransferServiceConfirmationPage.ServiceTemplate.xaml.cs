/*
 * Supplies the row template for the confirmation page's service list. Each row is a grid 40 units
 * high holding one label bound to Name and styled with StopServiceLabelStyle. FindStyle checks the
 * page's resources before the application's, and returns null when the key is absent or the value
 * is not a Style.
 */
using DALSALIN.Mobile.ViewModels;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Views
{
	public partial class TransferServiceConfirmationPage : BaseContentPage
	{
		DataTemplate CreateServiceItemTemplate()
		{
			// The factory runs once for each row the list creates.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					HeightRequest = 40d
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var nameLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(0d, 10d, 0d, 10d)
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");
				nameLabel.Style = FindStyle("StopServiceLabelStyle");
				Grid.SetRow(nameLabel, 0);
				grid.Children.Add(nameLabel);

				return new ViewCell
				{
					View = grid
				};
			});
		}

		Style FindStyle(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var pageValue))
				return pageValue as Style;

			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				return appValue as Style;

			return null;
		}
	}
}
