/*
 * Profile shape built from AddressInfo and PhoneNumberInfo. ApplicationDraftDetailsResponse
 * carries it as ResidentialInformation.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace DALSALIN.Mobile.Models
{
    public class ProfileInfoMicro
    {
		public string CustomerName { get; set; }
		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
		public bool FraudCheck { get; set; }
		public string OrganizationName { get; set; }
		/// <summary>
		/// Same rule as ProfileInfo: any OrganizationName that isn't whitespace marks a business
		/// customer.
		/// </summary>
		public bool IsBusinessCustomer => !string.IsNullOrWhiteSpace(OrganizationName);
		public bool IsPva { get; set; }
		public string EmailAddress { get; set; }
		public bool IsLandlord { get; set; }
		public AddressInfo MailingAddress { get; set; }
		public List<PhoneNumberInfo> Phones { get; set; }
		[JsonProperty("primaryPhone")]
		public string PrimaryPhone { get; set; }
	}
}
