/*
 * Address in the PascalCase legacy shape used by ProfileInfo; AddressInfo is the snake_case
 * counterpart used by ProfileInfoMicro.
 */
namespace DALSALIN.Mobile.Models
{
	public class LegacyAddressInfo
	{
		public string City { get; set; }
		public string CountryCd { get; set; }
		public string Line1 { get; set; }
		public string Line2 { get; set; }
		public string StateOrProvinceCode { get; set; }
		public string ZipOrPostalCode { get; set; }
	}
}
