/*
 * Holds a destination and an SSO token for opening a payment web view.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
	public class PaymentusWebViewRequest
	{
		public string Destination { get; set; }
		public string SSOToken { get; set; }
	}
}
