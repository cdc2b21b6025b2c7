/*
 * Body for adding an authorized contact to a contract account: the account id, a full name, and
 * the contact's names, email, phone, categories and postal address.
 * CustomerService.AddAuthorizedContactAsync posts it as it is.
 */
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services
{
    public class AuthorizedContactRequest
    {
        public string contractAccountId { get; set; }
        public string fullName { get; set; }
        /// <summary>
        /// Nested contact details, which hold their own Address.
        /// </summary>
        public AuthorizedContact authorizedContact { get; set; }
    }

    public class AuthorizedContact
    {
        public string firstName { get; set; }
        public string middleName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public PhoneNumberInfo phone { get; set; }
        public string relationshipcategory { get; set; }
        public string addressType { get; set; }
        public string partnerCategory { get; set; }
        public Address address { get; set; }
    }

    public class Address
    {
        public string line_1 { get; set; }
        public string line_2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string postal_code { get; set; }
        public bool skipDqm { get; set; }
        /// <summary>
        /// The validity start is sent as text, not as a DateTime.
        /// </summary>
        public string valid_from_date { get; set; }
    }
}
