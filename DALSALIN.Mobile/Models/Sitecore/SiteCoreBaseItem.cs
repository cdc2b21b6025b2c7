namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Fields every Sitecore item carries; ParentID names the item this one sits under.
    /// </summary>
    public class SiteCoreBaseItem
    {
        public string ItemID { get; set; }

        public string ParentID { get; set; }
    }
}
