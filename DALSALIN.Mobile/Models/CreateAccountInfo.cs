/*
 * Collects the data entered while creating an online account: the name on the bill, account
 * number, security question and answer, credentials, email, phone and a destination page name.
 */
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Services;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Models
{
    public class CreateAccountInfo
    {
        public CreateAccountInfo() { }
        public string NameAsPerBill { get; set; }
        public string AccountNumber { get; set; }
        public int SecurityQuestionID { get; set; }
        public string SecurityQuestion { get; set; }
        public string SecurityQuestionAnswer { get; set; }
        /// <summary>
        /// A list of security entries is held alongside the single SecurityQuestionID,
        /// SecurityQuestion and SecurityQuestionAnswer fields.
        /// </summary>
        public List<UpdateSecurityModel> SecurityModel { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string EmailID { get; set; }
        public PhoneType PhoneType { get; set; }
        public string PhoneNumber { get; set; }
        public string DestinationNavigationPage { get; set; }
    }
}
