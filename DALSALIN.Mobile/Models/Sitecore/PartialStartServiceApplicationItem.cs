/*
 * Holds display text as plain string properties, set in groups separated by blank lines: the
 * save-for-later result messages, the saved applications list, the in-progress notice and the
 * popup texts. Nothing here has logic, so each value is shown as the content supplies it.
 */
namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// Sitecore content for saved (partial) start service applications: the save for later
    /// button, the applications list and its delete popups.
    /// </summary>
    public class PartialStartServiceApplicationItem : SiteCoreBaseItem
    {
        /// <summary>
        /// Texts for the save button, its success message and body, address selection and the
        /// apology text.
        /// </summary>
        public string SaveButtonText { get; set; }
        public string SaveSuccessText { get; set; }
        public string SaveSuccessBody { get; set; }
        public string SelectAddressText { get; set; }
        public string SorryText { get; set; }

        /// <summary>
        /// Column titles, the empty-list text, the new-application link, load-more text and the row
        /// actions of the saved applications list.
        /// </summary>
        public string Description { get; set; }
        public string DateSavedTitle { get; set; }
        public string TypeTitle { get; set; }
        public string AddressTitle { get; set; }
        public string ActionTitle { get; set; }
        public string NoAppText { get; set; }
        public string NewAppLinkText { get; set; }
        public string LoadMoreText { get; set; }
        public string ResumeText { get; set; }
        public string DeleteText { get; set; }
        public string BackToAppText { get; set; }

        /// <summary>
        /// Title, body and link text for an application that is already in progress.
        /// </summary>
        public string AppInProgressTitle { get; set; }
        public string AppInProgressContent { get; set; }
        public string LinkToMAPText { get; set; }
        public string PartialAppDescription { get; set; }

        /// <summary>
        /// The popup title, the two-part delete confirmation, the success text and every button
        /// caption.
        /// </summary>
        public string PopupTitle { get; set; }
        public string DeleteConfirmText1 { get; set; }
        public string DeleteConfirmText2 { get; set; }
        public string DeleteSuccessText { get; set; }
        public string DeleteButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string CloseButtonText { get; set; }
        public string OKButtonText { get; set; }
    }
}
