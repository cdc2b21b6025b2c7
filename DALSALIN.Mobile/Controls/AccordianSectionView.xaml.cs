/*
 * An expandable section control whose bindable properties copy text, colors and visibility into
 * the named child views (HeaderView, HeaderLabel, BodyView, BodyLabel, IndicatorLabel) through
 * property-changed callbacks. A tap on the header either passes the tapped element to a new
 * FAQEvent wired to FAQPageViewModel.OpenAnswerOnWebView, or toggles IsBodyVisible. Toggling shows
 * or hides the body, swaps the indicator image, recolors the header and then raises
 * AccordionClickEvent. ShouldOpenAnswerOnWeb chooses between the two modes, and a change to it
 * reapplies the current visibility so the indicator matches the mode.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIN.Mobile.ViewModels;

namespace DALSALIN.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccordionSectionView : ContentView
    {
        /// <summary>
        /// Both header color properties call the parameterless UpdateHeaderBackgroundColor, which
        /// chooses a color by open state, so changing either one recolors the header right away.
        /// </summary>
        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create("HeaderBackgroundColor", typeof(Color), typeof(AccordionSectionView), Color.Transparent, BindingMode.OneWay, null,
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateHeaderBackgroundColor(); });

        public static readonly BindableProperty HeaderOpenedBackgroundColorProperty =
            BindableProperty.Create("HeaderOpenedBackgroundColor", typeof(Color), typeof(AccordionSectionView), Color.Transparent, BindingMode.OneWay, null,
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateHeaderBackgroundColor(); });

        public static readonly BindableProperty HeaderTextColorProperty =
            BindableProperty.Create("HeaderTextColor", typeof(Color), typeof(AccordionSectionView), Color.Black, BindingMode.OneWay, null,
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateHeaderTextColor((Color)newVal); });

        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(AccordionSectionView), null, BindingMode.OneWay, null,
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateHeaderText((string)newVal); });

        /// <summary>
        /// The property stores a FormattedString, and the callback assigns it to
        /// HeaderLabel.FormattedText.
        /// </summary>
        public static readonly BindableProperty HeaderFormattedTextProperty = 
            BindableProperty.Create(nameof(HeaderFormattedText), typeof(FormattedString), typeof(AccordionSectionView),  null, BindingMode.OneWay, propertyChanged: 
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateHeaderFormattedText((FormattedString)newVal); });

        public static readonly BindableProperty BodyTextColorProperty =
            BindableProperty.Create("BodyTextColor", typeof(Color), typeof(AccordionSectionView), Color.Black, BindingMode.OneWay, null,
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateBodyTextColor((Color)newVal); });

        public static readonly BindableProperty BodyTextProperty = BindableProperty.Create("BodyText", typeof(string), typeof(AccordionSectionView), null, BindingMode.OneWay, null,
           (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateBodyText((string)newVal); });
        
        public static readonly BindableProperty BodyFormattedTextProperty =
            BindableProperty.Create("BodyFormattedText", typeof(FormattedString), typeof(AccordionSectionView), null, BindingMode.OneWay, propertyChanged:
            (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateBodyFormattedText((FormattedString)newVal); });

        /// <summary>
        /// Defaults to true, but the constructor sets it to false. That change fires the callback,
        /// so the body starts hidden and the indicator starts as "plus.png".
        /// </summary>
        public static readonly BindableProperty IsBodyVisibleProperty = BindableProperty.Create("IsBodyVisible", typeof(bool), typeof(AccordionSectionView), true, BindingMode.OneWay, null,
          (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateBodyVisibility((bool)newVal); });

        /// <summary>
        /// Defaults to true and is set to false in the constructor. The callback ignores its
        /// argument and reapplies the current visibility.
        /// </summary>
        public static readonly BindableProperty ShouldOpenAnswerOnWebProperty = 
            BindableProperty.Create("ShouldOpenAnswerOnWeb", typeof(bool), typeof(AccordionSectionView), true, BindingMode.OneWay, null,
          (bindable, oldVal, newVal) => { ((AccordionSectionView)bindable).UpdateBodyVisibilityForWebView((bool)newVal); });

        public Color HeaderBackgroundColor
        {
            get { return (Color)GetValue(HeaderBackgroundColorProperty); }
            set { SetValue(HeaderBackgroundColorProperty, value); }
        }

        public Color HeaderOpenedBackgroundColor
        {
            get { return (Color)GetValue(HeaderOpenedBackgroundColorProperty); }
            set { SetValue(HeaderOpenedBackgroundColorProperty, value); }
        }

        public Color HeaderTextColor
        {
            get { return (Color)GetValue(HeaderTextColorProperty); }
            set { SetValue(HeaderTextColorProperty, value); }
        }

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>
        /// Exposed as a string. The setter converts a non-null string into a FormattedString, and
        /// the getter returns that value's ToString(), so null round-trips as null.
        /// </summary>
        public string HeaderFormattedText
        {
            get { return ((FormattedString)GetValue(HeaderFormattedTextProperty))?.ToString(); }
            set { SetValue(HeaderFormattedTextProperty, value == null ? null : (FormattedString)value); }
        }

        public Color BodyTextColor
        {
            get { return (Color)GetValue(BodyTextColorProperty); }
            set { SetValue(BodyTextColorProperty, value); }
        }

        public string BodyText
        {
            get { return (string)GetValue(BodyTextProperty); }
            set { SetValue(BodyTextProperty, value); }
        }

        /// <summary>
        /// Same string wrapper as HeaderFormattedText, backed by BodyFormattedTextProperty.
        /// </summary>
        public string BodyFormattedText
        {
            get { return ((FormattedString)GetValue(BodyFormattedTextProperty))?.ToString(); }
            set { SetValue(BodyFormattedTextProperty, value == null ? null : (FormattedString)value); }
        }

        public bool IsBodyVisible
        {
            get { return (bool)GetValue(IsBodyVisibleProperty); }
            set { SetValue(IsBodyVisibleProperty, value); }
        }

        public bool ShouldOpenAnswerOnWeb
        {
            get { return (bool)GetValue(ShouldOpenAnswerOnWebProperty); }
            set { SetValue(ShouldOpenAnswerOnWebProperty, value); }
        }

        /// <summary>
        /// Raised after a tap has opened or closed the section.
        /// </summary>
        public event EventHandler AccordionClickEvent;

        /// <summary>
        /// An alias for HeaderText, so setting it updates HeaderLabel through the HeaderText
        /// callback.
        /// </summary>
        public string Title
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        /// <summary>
        /// The setter recolors the header as well, because the IsBodyVisible callback updates only
        /// visibility and the indicator, not colors.
        /// </summary>
        public bool IsOpen
        {
            get { return IsBodyVisible; }
            set { IsBodyVisible = value; UpdateHeaderBackgroundColor(); }
        }

        public AccordionSectionView()
        {
            // Must run first, because the property assignments below fire callbacks that write to
            // the named child views.
            InitializeComponent();
            IsBodyVisible = false;
            ShouldOpenAnswerOnWeb = false;
            if (Resources != null)
            {
                // Points the "Body" resource key at the same value as "FAQBodyTextStyle", so
                // elements that look up "Body" get that style.
                Resources["Body"] = Resources["FAQBodyTextStyle"];
            }
        }

        /// <summary>
        /// Sets the header color directly, whatever the open state. The next call to the
        /// parameterless overload replaces it.
        /// </summary>
        public void UpdateHeaderBackgroundColor(Color color)
        {
            HeaderView.BackgroundColor = color;
        }

        /// <summary>
        /// When open, the header and body both take HeaderOpenedBackgroundColor. When closed, only
        /// the header is reset; the hidden body keeps its last color.
        /// </summary>
        public void UpdateHeaderBackgroundColor()
        {
            if (IsBodyVisible)
            {
                HeaderView.BackgroundColor = HeaderOpenedBackgroundColor;
                BodyView.BackgroundColor = HeaderOpenedBackgroundColor;
            }
            else
            {
                HeaderView.BackgroundColor = HeaderBackgroundColor;
            }
        }

        public void UpdateHeaderTextColor(Color color)
        {
            HeaderLabel.TextColor = color;
        }

        public void UpdateBodyTextColor(Color color)
        {
            BodyLabel.TextColor = color;
        }

        public void UpdateHeaderText(string text)
        {
            HeaderLabel.Text = text;
        }

        public void UpdateHeaderFormattedText(FormattedString text)
        {
            HeaderLabel.FormattedText = text;
        }

        public void UpdateBodyText(string text)
        {
            BodyLabel.Text = text;
        }

        public void UpdateBodyFormattedText(FormattedString text)
        {
            BodyLabel.FormattedText = text;
        }

        /// <summary>
        /// The argument is not used. By the time this callback runs, the new ShouldOpenAnswerOnWeb
        /// value is already stored, and UpdateBodyVisibility reads it from there.
        /// </summary>
        public void UpdateBodyVisibilityForWebView(bool shouldOpenWebView)
        {
            UpdateBodyVisibility(IsBodyVisible);
        }

        /// <summary>
        /// BodyView visibility always follows isVisible. Only the indicator depends on the mode.
        /// </summary>
        public void UpdateBodyVisibility(bool isVisible)
        {
            BodyView.IsVisible = isVisible;

            if ((bool)ShouldOpenAnswerOnWeb)
            {
                // Web mode always shows the arrow image and applies no rotation.
                IndicatorLabel.Source = "arrowBlack.png";
            }
            else
            {
                // The default image for a closed section; it is replaced below when the section is
                // open.
                IndicatorLabel.Source = "plus.png";
                if (isVisible)
                {
                    // The 100 ms rotation is started but not awaited, so the image swap on the
                    // next line takes effect before the animation ends. For example, opening
                    // rotates to 180 and shows "minus.png", and closing rotates back to 0 with
                    // "plus.png".
                    IndicatorLabel.RotateTo(180, 100);
                    IndicatorLabel.Source = "minus.png";
                }
                else
                {
                    IndicatorLabel.RotateTo(0, 100);
                }
            }
        }

        /// <summary>
        /// Header tap handler. The sender is passed on unchanged to the web-view path.
        /// </summary>
        void Handle_Tapped(object sender, EventArgs e)
        {
            if ((bool)ShouldOpenAnswerOnWeb)
            {
                // A new FAQEvent is created and subscribed on every tap. In this path the section
                // does not toggle, and AccordionClickEvent is not raised.
                FAQEvent faeEvent = new FAQEvent();               
                faeEvent.OpenWebViewDelegate += FAQPageViewModel.OpenAnswerOnWebView;
                faeEvent.OpenWebView(sender);
            }
            else
            {
                // Flipping the property fires its callback, which updates BodyView and the
                // indicator. The colors are updated next, and the event is raised last so handlers
                // see the new state.
                IsBodyVisible = !IsBodyVisible;
                UpdateHeaderBackgroundColor();
                AccordionClickEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
