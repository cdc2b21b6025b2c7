namespace DALSALIN.Mobile.Models.METScoutSchema
{
    /// <summary>
    /// The METScout outages found at a premise. No field of it is read yet.
    /// </summary>
    public class OutagesByLocationResponse
    {
    }
}
