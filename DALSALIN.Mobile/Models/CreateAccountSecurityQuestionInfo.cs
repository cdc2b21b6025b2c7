/*
 * Two shapes of account-creation security question: one keyed by an integer with a description,
 * and one keyed by a string with a value and an active flag.
 */
using System;

namespace DALSALIN.Mobile.Models
{
    public class CreateAccountLegacySecurityQuestionInfo
    {
        public Int32 Id { get; set; }
        public String Description { get; set; }
    }

    public class CreateAccountSecurityQuestionInfo
    {
        public String id { get; set; }
        public bool isActive { get; set; }
        public String value { get; set; }
    }
}
