namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum for HistoryBillView to see which child is pulled up.
    /// </summary>
    public enum BillViewType
    {
        /// <summary>
        /// Display the currently viewed Bill Detail's Usage History Chart.
        /// </summary>
        HistoryBillView,

        /// <summary>
        /// Display the Bill Detail's being added to the User's Profile.
        /// </summary>
        HistoryBillInsertView,

        /// <summary>
        ///  Display no result for HistoryBillView.
        /// </summary>
        None
    }
}
