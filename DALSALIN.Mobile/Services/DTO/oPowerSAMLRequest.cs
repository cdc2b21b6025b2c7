/*
 * Request carrying account numbers, a full name and the selected account number for a SAML
 * exchange.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services.DTO
{
	public class oPowerSAMLRequest
	{
		public List<string> accountNumbers { get; set; }
		public string fullName { get; set; }
		public string selectedAccountNumber { get; set; }
	}
}
