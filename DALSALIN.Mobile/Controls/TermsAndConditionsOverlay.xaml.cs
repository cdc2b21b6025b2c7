/*
 * A Xamarin.Forms overlay that shows terms-and-conditions text in a web view, with a title and two
 * buttons. Its bindable properties push their values into the named XAML controls through static
 * change callbacks, so setting Title, TCContent or a button title updates the label, web view or
 * button text. Button clicks go to two handlers that the caller assigns, and each receives the
 * current TCType, so one overlay can serve several kinds of terms. Web links tapped in the content
 * open outside the overlay and set IsHyperLinkClicked.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.Services;
using AppResources = DALSALIN.Mobile.Resx.AppResources;

namespace DALSALIN.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsOverlay : ContentView
    {
        public TermsAndConditionsOverlay()
        {
            // This must run before the click subscriptions below, because btnOk and btnCancel are
            // created by it and would still be null otherwise.
            InitializeComponent();
            // TCType is read at click time, not at subscription, so a type set after construction
            // is still passed on; with no handler assigned the click does nothing.
            btnOk.Clicked += (sender, args) => { PostiveButtonEventHandler?.Invoke(sender, new TermsAndConditionsEventArgs { TCType = TCType }); };
            btnCancel.Clicked += (sender, args) => { NegativeButtonEventHandler?.Invoke(sender, new TermsAndConditionsEventArgs { TCType = TCType }); };
        }

        #region Properties

        public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title),
            typeof(string),
            typeof(TermsAndConditionsOverlay),
            propertyChanged: OnTitlePropertyChanged);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty TCContentProperty =
        BindableProperty.Create(nameof(TCContent),
            typeof(string),
            typeof(TermsAndConditionsOverlay),
            propertyChanged: OnContnetPropertyChanged);

        public string TCContent
        {
            get => (string)GetValue(TCContentProperty);
            set => SetValue(TCContentProperty, value);
        }

        /// <summary>
        /// Only WebOnNavigating sets this to true, and nothing here resets it, so the caller must
        /// clear it before reuse.
        /// </summary>
        public bool IsHyperLinkClicked { get; set; } = false;

        /// <summary>
        /// Has no change callback because its only consumers are the click lambdas, which read it
        /// on demand.
        /// </summary>
        public static readonly BindableProperty TCTypeProperty =
        BindableProperty.Create(nameof(TCType),
            typeof(Enums.TermsAndConditionsType),
            typeof(TermsAndConditionsOverlay),
            Enums.TermsAndConditionsType.Default);

        public Enums.TermsAndConditionsType TCType
        {
            get => (Enums.TermsAndConditionsType)GetValue(TCTypeProperty);
            set => SetValue(TCTypeProperty, value);
        }

        /// <summary>
        /// Change callbacks fire only when the value changes from this resource default, so the
        /// button shows its XAML text until a title is assigned.
        /// </summary>
        public static readonly BindableProperty PostiveButtonTitleProperty =
        BindableProperty.Create(nameof(PostiveButtonTitle),
            typeof(string),
            typeof(TermsAndConditionsOverlay),
            AppResources.TermsAndConditionsPopupPostiveButtonTitle,
            propertyChanged: OnPostiveButtonTitleChanged);

        /// <summary>
        /// The bindable title for Postive Button
        /// </summary>
        public string PostiveButtonTitle
        {
            get => (string)GetValue(PostiveButtonTitleProperty);
            set => SetValue(PostiveButtonTitleProperty, value);
        }

        public static readonly BindableProperty NegativeButtonTitleProperty =
        BindableProperty.Create(nameof(NegativeButtonTitle),
        typeof(string),
        typeof(TermsAndConditionsOverlay),
        AppResources.TermsAndConditionsPopupNegativeButtonTitle,
        propertyChanged: OnNegativeButtonTitleChanged);

        /// <summary>
        /// The bindable title Negative Button
        /// </summary>
        public string NegativeButtonTitle
        {
            get => (string)GetValue(NegativeButtonTitleProperty);
            set => SetValue(NegativeButtonTitleProperty, value);
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// These are settable delegate properties, not events, so assigning one replaces any
        /// earlier handler instead of adding to it.
        /// </summary>
        public EventHandler<TermsAndConditionsEventArgs> PostiveButtonEventHandler { get; set; }

        public EventHandler<TermsAndConditionsEventArgs> NegativeButtonEventHandler { get; set; }
        #endregion

        private static void OnTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TermsAndConditionsOverlay)bindable).lblTitle.Text = Convert.ToString(newValue);
        }

        private static void OnContnetPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = (TermsAndConditionsOverlay)bindable;
            // The content is prefixed with the IosMetaText resource before becoming the page HTML;
            // a null value concatenates as empty, leaving only the prefix.
            controller.webViewHtml.Html = Convert.ToString(AppResources.IosMetaText + newValue?.ToString());
        }

        private static void OnPostiveButtonTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TermsAndConditionsOverlay)bindable).btnOk.Text = Convert.ToString(newValue);
        }

        private static void OnNegativeButtonTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TermsAndConditionsOverlay)bindable).btnCancel.Text = Convert.ToString(newValue);
        }

        private void WebOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("http"))
            {
                // Cancelling keeps the web view on the terms content instead of replacing it with
                // the linked page.
                e.Cancel = true;
                Device.OpenUri(new Uri(e.Url));
                IsHyperLinkClicked = true;
            }
        }
    }
}
