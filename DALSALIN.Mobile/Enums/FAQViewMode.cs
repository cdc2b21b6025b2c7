namespace DALSALIN.Mobile.Enums
{
    /// <summary>
    /// Enum for choosing which view mode for FAQ page: The top 3 view mode or the search FAQ view mode or the full FAQ view mode.
    /// </summary>
    public enum FAQViewMode
    {
        /// <summary>
        /// The mode that FAQ page only displays first 3 FAQ questions.
        /// </summary>
        TopThreeMode = 0,

        /// <summary>
        /// The mode that FAQ page only displays search results for FAQ.
        /// </summary>
        SearchMode = 1,

        /// <summary>
        /// the mode that FAQ page displays all FAQ questions and answers.
        /// </summary>
        FullMode = 2
    }
}
