/*
 * Pairs a list of legacy address entries with a validity flag; the empty constructor leaves the
 * list null.
 */
namespace DALSALIN.Mobile.Services.DTO
{

	public class MailingAddressResponse
	{
		public MailingAddressResponse() { }
		public System.Collections.Generic.List<DALSALIN.Mobile.Models.LegacyAddressInfo> MailingAddresses { get; set; }
		public bool IsValidMailingAddress { get; set; }
	}
}
