/*
 * Holds the account number, security hash and address data shared by account models, and builds
 * display text from them. AccountDescription, UnitNumberDescription and UnitNumber all read
 * unFormattedAddress, with line_2 treated as the unit number. UnitNumber turns a missing address
 * or an empty line_2 into an empty string, so the other two can test it without null checks.
 */
using System;

using Newtonsoft.Json;
using DALSALIN.Mobile.Resx;

namespace DALSALIN.Mobile.Models
{
    public class AccountBase
    {
        public string AccountNumber { get; set; }
        public bool BankruptcyIndicator { get; set; }
        public string SecurityHash { get; set; }        
        public string ServiceAddress { get; set; }
        public AddressInfo unFormattedAddress { get; set; }
        public AddressInfo MailingAddressUnFormatted { get; set; }

        public string AccountDescription
        {
            get
            {
                // Starts from the account number. For example, AccountNumber "123", line_1 "5 Main
                // St" and line_2 "B" give "123\n5 Main St B". A null AccountNumber with both lines
                // empty returns null.
                var description = AccountNumber;
                var line1 = unFormattedAddress?.line_1;
                if (!string.IsNullOrEmpty(line1))
                {
                    description += "\n" + line1;                                        
                }
                var unitNumber = UnitNumber;
                if (!string.IsNullOrEmpty(unitNumber))
                {
                    description += " " + unitNumber;
                }

                return description;
            }
        }

        public string UnitNumberDescription
        {
            get
            {
                // UnitNumber never returns null, so this one comparison covers both a missing
                // address and an empty line_2.
                if (UnitNumber == string.Empty)
                {
                    return string.Empty;
                }
                return  AppResources.UnitNumber + " " + UnitNumber;
            }
        }

        public string UnitNumber
        {
            get
            {
                if (!String.IsNullOrEmpty(unFormattedAddress?.line_2))
                {
                    return unFormattedAddress?.line_2;
                }
                return String.Empty;
            }
        }
    }
}
