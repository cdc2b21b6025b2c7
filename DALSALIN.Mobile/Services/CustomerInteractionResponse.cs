namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// Reply to a created customer interaction; the app reads nothing from it.
    /// </summary>
    public class CustomerInteractionResponse
    {
    }
}
