/*
 * SAML response: destination, relay state and SAML token, all as strings.
 */
namespace DALSALIN.Mobile.Services.DTO
{
	public class oPowerSAMLResponse
	{
		public string destination { get; set; }
		public string relayState { get; set; }
		public string samlToken { get; set; }
	}
}
