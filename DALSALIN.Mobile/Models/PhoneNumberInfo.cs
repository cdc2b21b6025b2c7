/*
 * Phone entry with type, number and extension, listed in ProfileInfoMicro.Phones.
 */
namespace DALSALIN.Mobile.Models
{
	public class PhoneNumberInfo
	{
		public string type { get; set; }
		public string number { get; set; }
		public string extension { get; set; }
	}
}
