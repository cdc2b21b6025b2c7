/*
 * Holds the display strings for the billing detail page as plain string auto-properties on
 * SiteCoreBaseItem, with no logic, validation or defaults, so each stays null until something
 * assigns it. Related strings are grouped by name prefix into sections: summary, previous and
 * current bill, quick links, help, account balance, recent activity, charges, payments and budget
 * billing.
 */
namespace DALSALIN.Mobile.Models.Sitecore
{
	/// <summary>
	/// Sitecore content for the billing detail page
	/// </summary>
	public class BillingDetailPageItem : SiteCoreBaseItem
	{
		public string BillingDetailPageTitle { get; set; }
		public string BillingSummaryTitle { get; set; }
		public string BillPrevLabel1 { get; set; }
		public string BillPrevLabel2 { get; set; }
		public string BillPrevLabel3 { get; set; }
		public string BillPrevLabel4 { get; set; }
		/// <summary>
		/// The numbered labels are separate properties rather than a list, so one more label means
		/// one more property here.
		/// </summary>
		public string BillCurrLabel1 { get; set; }
		public string BillCurrLabel2 { get; set; }
		public string BillCurrLabel3 { get; set; }
		public string BillCurrLabel4 { get; set; }
		public string BillCurrLabel5 { get; set; }
		public string BillCurrLabel6 { get; set; }
		public string BillCurrLabel7 { get; set; }
		public string BillCurrLabel8 { get; set; }
		public string BillCurrLabel9 { get; set; }
		public string BillCurrLabel10 { get; set; }
		public string BillQuickLinkSecTitle { get; set; }
		public string BillQuickLinkSecLabel1 { get; set; }
		public string BillQuickLinkSecLabel2 { get; set; }
		public string BillQuickLinkSecLabel3 { get; set; }
		public string BillQuickLinkSecLabel4 { get; set; }
		public string BillHelpSectionLabel1 { get; set; }
		public string BillHelpSectionLabel2 { get; set; }
		/// <summary>
		/// Unlike its neighbours this holds a URL rather than label text, and nothing here checks
		/// its format.
		/// </summary>
		public string BillHelpSectionUrl { get; set; }
		public string AccountBalanceTitle { get; set; }
		public string RecentActivityTitle { get; set; }
		public string RecentActivityLabel1 { get; set; }
		public string RecentActivityLabel2 { get; set; }
		public string RecentActivityLabel3 { get; set; }
		public string RecentActivityLabel4 { get; set; }
		public string PreviousChargesTitle { get; set; }
		public string PreviousChargesLabel1 { get; set; }
		public string PreviousChargesLabel2 { get; set; }
		public string PreviousChargesLabel3 { get; set; }
		public string CurrentChargesTitle { get; set; }
		public string CurrentChargesLabel1 { get; set; }
		public string CurrentChargesLabel2 { get; set; }
		public string CurrentChargesLabel3 { get; set; }
		public string CurrentChargesLabel4 { get; set; }
		public string CurrentChargesLabel5 { get; set; }
		public string PaymentsReceivedTitle { get; set; }
		public string PaymentsReceivedLabel1 { get; set; }
		public string PaymentsReceivedLabel2 { get; set; }
		public string PaymentsReceivedLabel3 { get; set; }
		public string BudgetBillingTitle { get; set; }
		public string BudgetBillingLabel1 { get; set; }
		public string BudgetBillingLabel2 { get; set; }
		/// <summary>
		/// Footer and upper messaging stand alone, outside the titled sections above.
		/// </summary>
		public string FooterMessaging { get; set; }
		public string UpperMessaging { get; set; }
	}
}
