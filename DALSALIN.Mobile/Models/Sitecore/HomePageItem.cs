/*
 * Carries the home page's text strings as plain settable string properties on SiteCoreBaseItem,
 * grouped by prefix into my-account, outages, help-center, logged-in account and gas-leak alert
 * sections. None has a default, so each is null until assigned.
 */
using System.Reactive.Concurrency;

namespace DALSALIN.Mobile.Models.Sitecore
{
	/// <summary>
	/// Sitecore content for the home page
	/// </summary>
	public class HomePageItem : SiteCoreBaseItem
	{
		public string MyAccountSecLabel1 { get; set; }
		public string MyAccountSecLabel2 { get; set; }
		public string MyAccountSecLabel3 { get; set; }
		public string MyAccountSecBtnLbl1 { get; set; }
		public string MyAccountSecBtnLbl2 { get; set; }
		public string MyAccountSecBtnLbl3 { get; set; }
		public string OutagesSecLabel { get; set; }
		public string OutagesMapBtnLabel { get; set; }
		public string OutagesSecBtnLbl1 { get; set; }
		public string OutagesSecBtnLbl2 { get; set; }
		public string HelpCenterSecLabel1 { get; set; }
		public string HelpCenterSecLabel2 { get; set; }
		public string HelpCenterSecLabel3 { get; set; }
		public string HelpCenterSecLabel4 { get; set; }
		public string HelpCenterSecLabel5 { get; set; }
		public string LoggedInMyAccountLbl1 { get; set; }
		public string LoggedInMyAccountLbl2 { get; set; }
		public string LoggedInMyAccountLbl3 { get; set; }
		/// <summary>
		/// The gas-leak alert has a title and exactly three bullet properties, so a fourth bullet
		/// needs a new property.
		/// </summary>
		public string GasLeakAlertTitle { get; set; }
		public string GasLeakAlertBullet1 { get; set; }
		public string GasLeakAlertBullet2 { get; set; }
		public string GasLeakAlertBullet3 { get; set; }
	}
}
