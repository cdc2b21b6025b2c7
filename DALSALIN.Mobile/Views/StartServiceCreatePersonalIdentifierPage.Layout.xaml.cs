/*
 * Builds the personal-identifier step in code: page resources and styles, a heading, and a form
 * showing either a picker for a new identifier or the existing one. Below them come a validated
 * entry with error display and Next and Save for later buttons, and three controls are registered
 * by name.
 */
using DALSALIN.Mobile.Behaviors.Attached;
using DALSALIN.Mobile.Behaviors.EventToCommand;
using DALSALIN.Mobile.Controls;
using DALSALIN.Mobile.Converters.ValueConverters;
using DALSALIN.Mobile.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Views
{
	public partial class StartServiceCreatePersonalIdentifierPage : BaseContentPage
	{
		private Entry entPersonalIdentifier;
		private EventToCommandBehavior entPersonalIdentifierTextChanged;
		private Button btnPersonalIdentifierNext;

		private void InitializeComponent()
		{
			Resources = new ResourceDictionary();
			Resources.Add("inverter", new NegateBooleanConverter());
			Resources.Add("nonDisplayedErrorConverter", new NonDisplayedErrorConverter());
			Resources.Add("booleanPhoneNumberCheck", new BooleanPhoneNumberCheck());
			Resources.Add("formatPhoneNumber", new FormatPhoneNumber());

			var entryStyle = new Style(typeof(Entry));
			entryStyle.Setters.Add(new Setter { Property = LineColorBehavior.ApplyLineColorProperty, Value = true });
			entryStyle.Setters.Add(new Setter { Property = LineColorBehavior.LineColorProperty, Value = GetResource("DefaultLineColor") });
			entryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d });
			entryStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 328d });
			entryStyle.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = "Roboto-Regular" });
			entryStyle.Setters.Add(new Setter
			{
				Property = Entry.FontSizeProperty,
				Value = new OnIdiom<double>
				{
					Phone = (double)GetResource("Font_Large_Phone"),
					Tablet = (double)GetResource("Font_Large_Phone")
				}
			});
			Resources.Add("EntryBehaviorStyle", entryStyle);

			var pickerStyle = new Style(typeof(Picker));
			pickerStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d });
			pickerStyle.Setters.Add(new Setter { Property = Picker.TextColorProperty, Value = GetResource("PickerTextBlackColor") });
			Resources.Add("PIPickerStyle", pickerStyle);

			SetBinding(TitleProperty, new Binding("Title"));

			var contentGrid = new Grid
			{
				BackgroundColor = (Color)GetResource("GlobalWhite"),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			// Heading
			var headerGrid = new Grid
			{
				BackgroundColor = (Color)GetResource("GlobalWhite"),
				Style = (Style)GetResource("PersonalIdentifierMargin"),
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetRow(headerGrid, 0);

			var headerIcon = new Image
			{
				AutomationId = "EditPersonalIdentifier_AutoId",
				VerticalOptions = LayoutOptions.Start,
				Style = (Style)GetResource("PersonalIdentifierIconStyle")
			};
			Grid.SetColumn(headerIcon, 0);
			Grid.SetRow(headerIcon, 0);
			headerGrid.Children.Add(headerIcon);

			var headerStack = new StackLayout
			{
				Margin = new Thickness(16, 0, 0, 0),
				Spacing = 0
			};
			Grid.SetColumn(headerStack, 1);
			Grid.SetRow(headerStack, 0);

			var headingLabel = new Label
			{
				AutomationId = "lblPersonalIdentifier_AutoId",
				Style = (Style)GetResource("PersonalIdentifierInfoLabel"),
				Text = Translate("StartServicePersonalIdentifierHeading")
			};
			headerStack.Children.Add(headingLabel);

			var subHeadingStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			var subHeadingLabel = new Label
			{
				AutomationId = "lblPersonalIdentifierSubHeading_AutoId",
				Text = Translate("StartServicePISubHeadingLabel"),
				Style = (Style)GetResource("PersonalIdentifierInfoSubHeadingLabel")
			};
			subHeadingStack.Children.Add(subHeadingLabel);
			headerStack.Children.Add(subHeadingStack);
			headerGrid.Children.Add(headerStack);
			contentGrid.Children.Add(headerGrid);

			// Form
			var formGrid = new Grid
			{
				Style = (Style)GetResource("PersonalIdentifierMargin"),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Star }
				}
			};
			Grid.SetRow(formGrid, 2);

			var formHeaderLabel = new Label
			{
				Style = (Style)GetResource("PersonalIdentifierInfoLabel"),
				Text = Translate("StartServicePIHeader2")
			};
			Grid.SetRow(formHeaderLabel, 0);
			formGrid.Children.Add(formHeaderLabel);

			var separator = new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = (Color)GetResource("GlobalGreyColor")
			};
			Grid.SetRow(separator, 1);
			formGrid.Children.Add(separator);

			var newContentLabel = new Label
			{
				Style = (Style)GetResource("PersonalIdentifierLabelContent"),
				Text = Translate("StartServiceCreatePIContent")
			};
			newContentLabel.SetBinding(IsVisibleProperty, new Binding("IsNewPersonalIdentifier"));
			Grid.SetRow(newContentLabel, 2);
			formGrid.Children.Add(newContentLabel);

			var existingContentLabel = new Label
			{
				Style = (Style)GetResource("PersonalIdentifierLabelContent"),
				Text = Translate("StartServiceExistingPIContent")
			};
			existingContentLabel.SetBinding(IsVisibleProperty, new Binding("IsExisitngPersonalIdentifier"));
			Grid.SetRow(existingContentLabel, 2);
			formGrid.Children.Add(existingContentLabel);

			var pickerGrid = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			pickerGrid.SetBinding(IsVisibleProperty, new Binding("IsNewPersonalIdentifier"));
			Grid.SetRow(pickerGrid, 3);

			var identifierPicker = new CustomPickerWithBottomBorder
			{
				Style = (Style)GetResource("PIPickerStyle"),
				AutomationId = "pickerPersonalIdentifier_AutoId",
				Title = "Select identifying information"
			};
			Grid.SetRow(identifierPicker, 0);
			Grid.SetColumn(identifierPicker, 0);
			Grid.SetColumnSpan(identifierPicker, 2);
			identifierPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("PersonalIdentifierType"));
			identifierPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedPersonalIdentifier", BindingMode.TwoWay));
			pickerGrid.Children.Add(identifierPicker);

			var dropDownIcon = new Image
			{
				AutomationId = "ImagePersonalIdentifier_AutoId",
				Margin = new Thickness(5, 0, 13, 0),
				HorizontalOptions = LayoutOptions.End,
				Style = (Style)GetResource("CreateAccountThirdDropDownIconStyle")
			};
			Grid.SetRow(dropDownIcon, 0);
			Grid.SetColumn(dropDownIcon, 1);
			pickerGrid.Children.Add(dropDownIcon);
			formGrid.Children.Add(pickerGrid);

			var existingIdentifierLabel = new Label
			{
				Style = (Style)GetResource("PersonalIdentifierLabelContent")
			};
			existingIdentifierLabel.SetBinding(Label.TextProperty, new Binding("FirstExistingPI"));
			existingIdentifierLabel.SetBinding(IsVisibleProperty, new Binding("IsExisitngPersonalIdentifier"));
			Grid.SetRow(existingIdentifierLabel, 3);
			formGrid.Children.Add(existingIdentifierLabel);

			entPersonalIdentifier = new Entry
			{
				AutomationId = "entPersonalIdentifier_AutodId",
				StyleId = "entPersonalIdentifier",
				Style = (Style)GetResource("EntryBehaviorStyle")
			};
			Grid.SetRow(entPersonalIdentifier, 4);
			entPersonalIdentifier.SetBinding(Entry.TextProperty, new Binding("PersonalIdentifierNumber.Value", BindingMode.TwoWay));

			entPersonalIdentifierTextChanged = new EventToCommandBehavior();
			entPersonalIdentifierTextChanged.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
			entPersonalIdentifierTextChanged.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ValidatePersonalIdentifierChangedEditingCommand"));
			entPersonalIdentifier.Behaviors.Add(entPersonalIdentifierTextChanged);

			var invalidTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("PersonalIdentifierNumber.IsValid"),
				Value = "False"
			};
			invalidTrigger.Setters.Add(new Setter { Property = LineColorBehavior.LineColorProperty, Value = GetResource("ErrorRedColor") });
			entPersonalIdentifier.Triggers.Add(invalidTrigger);

			var validTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("PersonalIdentifierNumber.IsValid"),
				Value = "True"
			};
			validTrigger.Setters.Add(new Setter { Property = LineColorBehavior.LineColorProperty, Value = GetResource("GlobalLineColor") });
			entPersonalIdentifier.Triggers.Add(validTrigger);
			formGrid.Children.Add(entPersonalIdentifier);

			var errorGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
				}
			};
			Grid.SetRow(errorGrid, 5);

			var errorLabel = new Label
			{
				Style = (Style)GetResource("ErrorLabelStyle")
			};
			Grid.SetRow(errorLabel, 0);
			Grid.SetColumn(errorLabel, 0);
			errorLabel.SetBinding(IsVisibleProperty, new Binding("PersonalIdentifierNumber.IsValid", converter: (IValueConverter)GetResource("inverter")));
			errorLabel.SetBinding(Label.TextProperty, new Binding("PersonalIdentifierNumber.Errors", converter: (IValueConverter)GetResource("nonDisplayedErrorConverter")));
			errorGrid.Children.Add(errorLabel);

			var errorIcon = new Image
			{
				Style = (Style)GetResource("ErrorWarningIconStyle"),
				HorizontalOptions = LayoutOptions.End
			};
			Grid.SetRow(errorIcon, 0);
			Grid.SetColumn(errorIcon, 1);
			errorIcon.SetBinding(IsVisibleProperty, new Binding("PersonalIdentifierNumber.IsValid", converter: (IValueConverter)GetResource("inverter")));
			errorGrid.Children.Add(errorIcon);
			formGrid.Children.Add(errorGrid);

			// Buttons
			var buttonStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			Grid.SetRow(buttonStack, 6);

			btnPersonalIdentifierNext = new Button
			{
				AutomationId = "btnPersonalIdentifier_AutoId",
				StyleId = "btnPersonalIdentifierNext",
				Text = Translate("PersonalIdentifierNextClick"),
				Style = (Style)GetResource("PersonalIdentifierButtonStyle"),
				Margin = new Thickness(0, 30, 0, 30),
				WidthRequest = 100
			};
			btnPersonalIdentifierNext.SetBinding(Button.CommandProperty, new Binding("NextStartService"));
			btnPersonalIdentifierNext.SetBinding(IsEnabledProperty, new Binding("CanEnableSubmitButton"));

			var disabledTrigger = new DataTrigger(typeof(Button))
			{
				Binding = new Binding("CanEnableSubmitButton"),
				Value = "False"
			};
			disabledTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = GetResource("ButtonNormalBackgroundColor") });
			disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = GetResource("GlobalWhite") });
			btnPersonalIdentifierNext.Triggers.Add(disabledTrigger);
			buttonStack.Children.Add(btnPersonalIdentifierNext);

			var saveForLaterButton = new Button
			{
				AutomationId = "SaveForLaterAID",
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Style = (Style)GetResource("ButtonTransparentStyle"),
				Margin = Device.RuntimePlatform == Device.iOS
					? new Thickness(0, 0, 10, 0)
					: Device.RuntimePlatform == Device.Android
						? new Thickness(0, 0, -10, 0)
						: default(Thickness)
			};
			saveForLaterButton.SetBinding(Button.TextProperty, new Binding("SitecoreContent.SaveButtonText"));
			saveForLaterButton.SetBinding(Button.CommandProperty, new Binding("SaveForLaterCommand"));
			buttonStack.Children.Add(saveForLaterButton);
			formGrid.Children.Add(buttonStack);
			contentGrid.Children.Add(formGrid);

			var scrollView = new ScrollView { Content = contentGrid };
			var rootGrid = new Grid();
			rootGrid.Children.Add(scrollView);

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("entPersonalIdentifier", entPersonalIdentifier);
			nameScope.RegisterName("entPersonalIdentifierTextChanged", entPersonalIdentifierTextChanged);
			nameScope.RegisterName("btnPersonalIdentifierNext", btnPersonalIdentifierNext);

			BaseContent = rootGrid;
		}

		private object GetResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			// A key missing from both dictionaries gives null rather than an exception.
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		private static string Translate(string key)
		{
			return (string)new TranslateExtension { Text = key }.ProvideValue(null);
		}
	}
}
