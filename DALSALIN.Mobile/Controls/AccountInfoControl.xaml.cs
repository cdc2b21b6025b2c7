namespace DALSALIN.Mobile.Controls
{
    using DALSALIN.Mobile.Resx;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountInfoControl
    {
        /// <summary>
        /// Gets or sets the account name property.
        /// </summary>
        public static readonly BindableProperty AccountNameProperty =
            BindableProperty.Create(nameof(AccountName), typeof(string), typeof(AccountInfoControl), string.Empty);

        /// <summary>
        /// Gets or sets the account number property.
        /// </summary>
        public static readonly BindableProperty AccountNumberProperty =
            BindableProperty.Create(nameof(AccountNumber), typeof(string), typeof(AccountInfoControl), string.Empty);

        /// <summary>
        /// Gets or sets the address property.
        /// </summary>
        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(AccountInfoControl), string.Empty);

        /// <summary>
        /// Gets or sets the unit number property.
        /// </summary>
        public static readonly BindableProperty UnitNumberProperty =
            BindableProperty.Create(nameof(UnitNumber), typeof(string), typeof(AccountInfoControl), string.Empty);

        /// <summary>
        /// Gets or sets the balance property.
        /// </summary>
        public static readonly BindableProperty PaymentBalanceProperty =
            BindableProperty.Create(nameof(PaymentBalance), typeof(double?), typeof(AccountInfoControl));

        /// <summary>
        /// Gets or sets the balance title property.
        /// </summary>
        public static readonly BindableProperty BalanceTitleProperty =
            BindableProperty.Create(nameof(BalanceTitle), typeof(string), typeof(AccountInfoControl), string.Empty);

        public static readonly BindableProperty ShouldDisplayCreditTextProperty =
            BindableProperty.Create(nameof(ShouldDisplayCreditText), typeof(string), typeof(AccountInfoControl), string.Empty);

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountInfoControl"/> class.
        /// </summary>
        public AccountInfoControl()
        {
            // InitializeComponent must run first, because accountsDdl, DropDownIcon and
            // DropDownLabel are only assigned by the XAML loader and stay null until then.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets account name.
        /// </summary>
        public string AccountName
        {
            // Unset, this reads the registered default string.Empty rather than null. Setting null
            // explicitly still stores null.
            get => (string)GetValue(AccountNameProperty);
            set => SetValue(AccountNameProperty, value);
        }

        /// <summary>
        /// Gets or sets account number.
        /// </summary>
        public string AccountNumber
        {
            get => (string)GetValue(AccountNumberProperty);
            set => SetValue(AccountNumberProperty, value);
        }

        /// <summary>
        /// Gets or sets address.
        /// </summary>
        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        /// <summary>
        /// Gets or sets unit number.
        /// </summary>
        public string UnitNumber
        {
            get => (string)GetValue(UnitNumberProperty);
            set => SetValue(UnitNumberProperty, value);
        }

        /// <summary>
        /// Gets or sets balance.
        /// </summary>
        public double? PaymentBalance
        {
            // No default value is registered, so this is null until a balance is assigned.
            get => (double?)GetValue(PaymentBalanceProperty);
            set => SetValue(PaymentBalanceProperty, value);
        }

        /// <summary>
        /// Gets or sets balance title.
        /// </summary>
        public string BalanceTitle
        {
            get => (string)GetValue(BalanceTitleProperty);
            set => SetValue(BalanceTitleProperty, value);
        }

        /// <summary>
        /// The value is a string even though the name reads like a flag.
        /// </summary>
        public string ShouldDisplayCreditText
        {
            get => (string)GetValue(ShouldDisplayCreditTextProperty);
            set => SetValue(ShouldDisplayCreditTextProperty, value);
        }

        /// <summary>
        /// Gets the accounts picker.
        /// </summary>
        public AccountsPicker AccountsPicker => this.accountsDdl;

        /// <summary>
        /// Represents the behavior when picker gets unfocused on different platforms.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            // Undoes Handle_Focused. Rotation 0 and the "show more" text must match the starting
            // state declared in the XAML, or the arrow and label drift out of step after the first
            // close.
            this.DropDownIcon.RotateTo(0);
            this.DropDownLabel.Text = AppResources.DropDownLabelShowMore;
        }

        /// <summary>
        /// Represents the behavior when picker gets focused on different platforms.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void Handle_Focused(object sender, FocusEventArgs e)
        {
            // Wired to the picker's Focused event in XAML. The arrow flips while the list is open.
            // RotateTo is not awaited, so the label text changes at once while the arrow is still
            // animating.
            this.DropDownIcon.RotateTo(180);
            this.DropDownLabel.Text = AppResources.DropDownLabelShowLess;
        }
    }
}
