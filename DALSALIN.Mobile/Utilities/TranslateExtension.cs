/*
 * Supplies translated text to XAML by looking up the Text key in the app's resource file for the
 * device culture, and falls back to the key itself when no translation exists.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using DALSALIN.Mobile.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIN.Mobile.Utilities
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "DALSALIN.Mobile.Resx.AppResources";

        public TranslateExtension()
        {
            // The culture comes from the platform ILocalize service only on iOS and Android.
            // Elsewhere ci stays null, and ResourceManager then uses the current UI culture.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // A missing key gives an empty string instead of null.
            if (Text == null)
                return "";

            var translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).GetString(Text, ci);
            if (translation == null)
            {
                translation = Text;//If there is not translation matching the Text resource string, display resource string. This save huge time in Single Language Development.
            }
            return translation;
        }

    }
}
