// Stands in for the utility's servers (data seeded from stubs/Backend/data/customers.json): the customers,
// their online profiles and their contract accounts, the one store every job reads and changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Customers (business partners) with their online profile.</summary>
        public static List<Customer> Customers { get; set; }

        /// <summary>Contract accounts, each owned by one customer.</summary>
        public static List<Account> Accounts { get; set; }

        public static Customer CustomerByUsername(string username) =>
            Customers.FirstOrDefault(c => c.Username != null && string.Equals(c.Username, username?.Trim(), StringComparison.OrdinalIgnoreCase));

        public static Account Account(string contractAccountId) =>
            Accounts.FirstOrDefault(a => a.ContractAccountId == contractAccountId?.Trim());

        public static IEnumerable<Account> AccountsOf(Customer customer) =>
            customer.Accounts.Select(Account).Where(a => a != null);
    }

    public class Customer
    {
        public string BpId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string OrganizationName { get; set; }
        public bool RequiresEmailVerification { get; set; }

        /// <summary>Where a verification link was last sent (start-email-verification).</summary>
        public string VerificationSentTo { get; set; }

        public Address MailingAddress { get; set; }
        public List<Phone> Phones { get; set; } = new List<Phone>();

        /// <summary>Contract account numbers, oldest first.</summary>
        public List<string> Accounts { get; set; } = new List<string>();

        public string CustomerName => string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(n => !string.IsNullOrEmpty(n)));
    }

    public class Account
    {
        public string ContractAccountId { get; set; }
        public string NameOnBill { get; set; }
        public Address ServiceAddress { get; set; }
        public Address MailingAddress { get; set; }
        public string StartDate { get; set; }
        public string StopDate { get; set; }
        public string Status { get; set; } = "Active";
        public bool Bankruptcy { get; set; }
        public bool Ebill { get; set; }
        public bool AutoPay { get; set; }
        public List<Statement> Statements { get; set; } = new List<Statement>();
        public List<Payment> Payments { get; set; } = new List<Payment>();

        /// <summary>Budget billing enrolments and unenrolments, oldest first; while enrolled, each bill is for the budget amount.</summary>
        public List<BudgetBillEvent> BudgetBilling { get; set; } = new List<BudgetBillEvent>();

        public Statement LatestStatement => Statements.OrderByDescending(s => s.StatementDate).FirstOrDefault();

        /// <summary>What is owed now: every bill less every payment (negative is a credit).</summary>
        public double Balance => Math.Round(Statements.Sum(s => s.Amount) - Payments.Sum(p => p.Amount), 2);
    }

    public class Statement
    {
        public string DocumentId { get; set; }
        public DateTime StatementDate { get; set; }
        public DateTime DueDate { get; set; }

        /// <summary>The new charges of this bill.</summary>
        public double Amount { get; set; }
        public double ElectricCharges { get; set; }
        public double GasCharges { get; set; }
        public double OtherCharges { get; set; }
    }

    public class Payment
    {
        public DateTime PostingDate { get; set; }
        public double Amount { get; set; }
        public string Method { get; set; }
        public string Status { get; set; } = "Posted";
    }

    /// <summary>An address as the micro API writes it (the app's AddressInfo).</summary>
    public class Address
    {
        [JsonPropertyName("line_1")] public string Line1 { get; set; }
        [JsonPropertyName("line_2")] public string Line2 { get; set; }
        [JsonPropertyName("city")] public string City { get; set; }
        [JsonPropertyName("state")] public string State { get; set; }
        [JsonPropertyName("country")] public string Country { get; set; }
        [JsonPropertyName("postal_code")] public string PostalCode { get; set; }
        [JsonPropertyName("care_of")] public string CareOf { get; set; }
    }

    /// <summary>A phone as the micro API writes it (the app's PhoneNumberInfo).</summary>
    public class Phone
    {
        public string Type { get; set; }
        public string Number { get; set; }
        public string Extension { get; set; }
    }
}
