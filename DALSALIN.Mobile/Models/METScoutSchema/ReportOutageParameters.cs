namespace DALSALIN.Mobile.Models.METScoutSchema
{
    /// <summary>
    /// An outage report sent to METScout, and echoed back by it. No field of it is read yet.
    /// </summary>
    public class ReportOutageParameters
    {
    }
}
