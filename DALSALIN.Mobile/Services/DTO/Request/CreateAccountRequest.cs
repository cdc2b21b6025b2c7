/*
 * Body that CustomerService.CreateProfileAsync posts. It holds the bpId from the profile lookup,
 * the email, the account number and bill name, the credentials, one phone, and the security
 * answers, which stay null when email verification is on.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class CreateAccountRequest
    {
        public string bpId { get; set; }
        public string email { get; set; }
        public Customer customer { get; set; }
        public CustomerCredentials customerCredentials { get; set; }
        public PhoneNumberInfo phone { get; set; }
        public List<UpdateSecurityModel> securityQuestionResponses { get; set; }
    }

    public class Customer
    {
        /// <summary>
        /// Parsed from the account number text that was entered.
        /// </summary>
        public long contractAccountNumber { get; set; }
        public string nameOnBill { get; set; }
    }

    public class CustomerCredentials
    {
        public string userName { get; set; }
        public string password { get; set; }
    }
}
