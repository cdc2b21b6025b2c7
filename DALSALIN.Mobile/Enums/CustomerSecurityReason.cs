namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Security reason given with a move-in request; sent as its number.
    /// </summary>
    public enum CustomerSecurityReason
    {
        None
    }
}
