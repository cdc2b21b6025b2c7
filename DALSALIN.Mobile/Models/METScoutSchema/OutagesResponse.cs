namespace DALSALIN.Mobile.Models.METScoutSchema
{
    /// <summary>
    /// The METScout outage looked up by its outage number. No field of it is read yet.
    /// </summary>
    public class OutagesResponse
    {
    }
}
