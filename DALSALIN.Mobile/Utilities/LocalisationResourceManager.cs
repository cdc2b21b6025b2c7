namespace DALSALIN.Mobile.Utilities
{
    /// <summary>
    /// A text of the app's resources from code, looked up as the XAML's Translate extension looks it up.
    /// </summary>
    public static class LocalisationResourceManager
    {
        public static string AccessResourceValue(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
