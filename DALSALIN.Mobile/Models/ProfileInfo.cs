/*
 * Customer profile in the legacy shape: name parts, organization name, email, landlord data,
 * mailing address, phone numbers, security question and user name.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    public class ProfileInfo
    {
        public string CustomerName { get; set; }
        public string EmailAddress { get; set; }
        public bool EmailOptOut { get; set; }
        public bool IsLandlord { get; set; }
        public LegacyAddressInfo MailingAddress { get; set; }
        public int NumberOfTenants { get; set; }
        public List<LegacyPhoneNumberInfo> PhoneNumbers { get; set; }
        public SecurityQuestionInfo SecurityQuestionAndAnswer { get; set; }
        public string UserName { get; set; }

		public bool FraudCheck { get; set; }
		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
		public string OrganizationName { get; set; }
		/// <summary>
		/// Any OrganizationName that isn't blank makes this a business customer. Null, empty or
		/// whitespace-only names do not.
		/// </summary>
		public bool IsBusinessCustomer => !string.IsNullOrWhiteSpace(OrganizationName);
	}
}
