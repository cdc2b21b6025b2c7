/*
 * Holds the contact page's text strings as plain string properties on SiteCoreBaseItem, with no
 * logic. They run from the landing and form titles, through customer-service phones and hours,
 * warnings, inquiry and feedback labels, to the feedback confirmation page.
 */
namespace DALSALIN.Mobile.Models.Sitecore
{
	/// <summary>
	/// Sitecore content for the contact page.
	/// </summary>
	public class MobContactPageItem : SiteCoreBaseItem
	{
		/// <summary>
		/// Page title
		/// </summary>
		public string ContactLandingPageTitle { get; set; }
		public string ContactFormTitle { get; set; }
		public string ContactFormTitle2 { get; set; }
		public string CompleteFormLinkTitle { get; set; }	
		public string CustSvcLabelTitle { get; set; }	
		/// <summary>
		/// Phone numbers are stored as strings, so no format or digit check happens here.
		/// </summary>
		public string CustSvcLabelPhone{get;set;}	
		public string CustSvcHrsLabel1{get;set;}	
		public string CustSvcHrsLabel2{get;set;}	
		public string CustSvcHrsLabel3{get;set;}	
		public string CustSvcTTYLabel{get;set;}
		public string CustSvcTTYPhone{get;set;}	
		public string CustSvcTRSLabel{get;set;}	
		public string CustSvcTRSPhone{get;set;}	
		public string ContactFormPage2Title{get;set;}	
		public string WarningLabel1{get;set;}	
		public string WarningLabel2{get;set;}	
		public string WarningLabel3{get;set;}	
		public string WarningLabelPhone{get;set;}	
		public string InquiryLabel{get;set;}	
		public string RelatedFAQLabel{get;set;}	
		public string InquiryHelpLabel{get;set;}	
		public string FeedbackTopicSelectLabel{get;set;}	
		public string FeedbackMessageLabel{get;set;}	
		/// <summary>
		/// Placeholder text is kept apart from FeedbackMessageLabel as its own string.
		/// </summary>
		public string FeedbackPlaceHolderText{get;set;}	
		public string ConfirmFeedbackPageTitle{get;set;}	
		public string FeedbackConfirmedLabel1{get;set;}	
		public string FeedbackConfirmedLabel2{get;set;}	
		public string FeedbackConfirmedLabel3{get;set;}	


	}
}
