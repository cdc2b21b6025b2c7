// Stands in for the utility's online-profile services (data seeded from stubs/Backend/data/profile.json and
// customers.json): creating an online profile for an existing customer, forgotten username or password,
// changing username, password, security questions, email, phones and an account's mailing address, the
// mailing-address check, the state and country lists, and customer interaction records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>The security questions a customer may choose from.</summary>
        public static List<SecurityQuestionInfo> SecurityQuestions { get; set; }

        /// <summary>Each customer's chosen questions and answers, by bpId.</summary>
        public static Dictionary<string, List<SecurityAnswer>> SecurityAnswers { get; set; }

        /// <summary>States and countries of a mailing address: code → name.</summary>
        public static Dictionary<string, string> States { get; set; }
        public static Dictionary<string, string> Countries { get; set; }

        /// <summary>Mails sent (here: recorded): forgotten usernames and password-reset links.</summary>
        public static List<SentMail> SentMail { get; } = new List<SentMail>();

        public static void LoadProfile(string path)
        {
            var data = Read<ProfileData>(path);
            SecurityQuestions = data.SecurityQuestions;
            SecurityAnswers = data.SecurityAnswers;
            States = data.States;
            Countries = data.Countries;
            SentMail.Clear();
        }

        /// <summary>The customer owning this contract account, or null.</summary>
        public static Customer OwnerOf(string contractAccountId) =>
            Customers.FirstOrDefault(c => c.Accounts.Contains(contractAccountId?.Trim()));

        private class ProfileData
        {
            public List<SecurityQuestionInfo> SecurityQuestions { get; set; }
            public Dictionary<string, List<SecurityAnswer>> SecurityAnswers { get; set; }
            public Dictionary<string, string> States { get; set; }
            public Dictionary<string, string> Countries { get; set; }
        }
    }

    public static class ProfileApi
    {
        public static void Map(WebApplication app)
        {
            // CustomerService.GetBpIdAsync: the customer of a contract account whose name on the bill matches.
            app.MapGet("/micro/v1.0/customer/lookup", (string nameOnBill, string contractAccountNumber) =>
            {
                var customer = Lookup(nameOnBill, contractAccountNumber);
                if (customer == null) return Auth.Error(404, "We can't find an account with that name and account number.");
                return Results.Json(new { bpId = customer.BpId, hasWebAccount = !string.IsNullOrEmpty(customer.Username) });
            });

            // CustomerService.CreateProfileAsync: DTO.Request.CreateAccountRequest. Empty body on success.
            app.MapPost("/micro/v1.0/customer/profile", (CreateProfileRequest body) =>
            {
                var customer = Lookup(body?.Customer?.NameOnBill, body?.Customer?.ContractAccountNumber.ToString());
                if (customer == null) return Auth.Error(404, "We can't find an account with that name and account number.");
                if (!string.IsNullOrEmpty(customer.Username)) return Auth.Error(400, "An online account already exists for this account.", 7501);
                var username = body.CustomerCredentials?.UserName?.Trim();
                var password = body.CustomerCredentials?.Password;
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password) || string.IsNullOrWhiteSpace(body.Email))
                    return Auth.Error(400, "A username, password and email address are required.");
                if (Store.CustomerByUsername(username) != null) return Auth.Error(409, "That username is already taken.");
                customer.Username = username;
                customer.Password = password;
                customer.Email = body.Email.Trim();
                if (!string.IsNullOrEmpty(body.Phone?.Number)) SetPhone(customer, body.Phone);
                return Results.Ok();
            });

            // AuthenticationService.ForgetUsername: {Email}; mails the username of the profile with that email.
            app.MapPost("/micro/v1.0/authentication/forgot-username", (Credentials body) =>
            {
                var customer = Store.Customers.FirstOrDefault(c => !string.IsNullOrEmpty(c.Username)
                    && string.Equals(c.Email, body?.Email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (customer == null) return Auth.Error(404, "We couldn't find an online account with that email address.", 204);
                Store.SentMail.Add(new SentMail { To = customer.Email, Kind = "username", Username = customer.Username });
                return Results.Json(new { success = true });
            });

            // AuthenticationService.ForgetPassword_Micro: no body; mails a password-reset link to the profile's email.
            app.MapPost("/micro/v1.0/authentication/reset-password/user/{username}", (string username) =>
            {
                var customer = Store.CustomerByUsername(username);
                if (customer == null) return Auth.Error(404, "We couldn't find an online account with that username.", 204);
                Store.SentMail.Add(new SentMail { To = customer.Email, Kind = "password-reset", Username = customer.Username });
                return Results.Json(new { success = true });
            });

            // AuthenticationService.UpdateUsername_Micro: UpdateUsernameRequest {NewUsername, Password} → UsernameUpdateResponse.
            app.MapPost("/micro/v1.0/authentication/update-username", (HttpRequest request, UsernameChange body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (customer.Password != body?.Password) return Auth.Error(401, "Sorry, the password you entered does not match our records.");
                var username = body.NewUsername?.Trim();
                if (string.IsNullOrEmpty(username)) return Auth.Error(400, "A username is required.");
                var holder = Store.CustomerByUsername(username);
                if (holder != null && holder != customer) return Auth.Error(409, "That username is already taken.");
                foreach (var session in Store.Sessions.Where(s => s.Value == customer.Username).ToList()) Store.Sessions[session.Key] = username;
                customer.Username = username;
                return Results.Json(new { success = true, message = "Your username has been updated." });
            });

            // AuthenticationService.ResetPassword: UpdatePasswordRequest {OldPassword, NewPassword} → JSON true.
            app.MapPost("/micro/v1.0/authentication/update-password", (HttpRequest request, PasswordChange body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (customer.Password != body?.OldPassword) return Auth.Error(401, "Sorry, the password you entered does not match our records.");
                if (body.NewPassword == null || body.NewPassword.Length < 8 || body.NewPassword.Length > 64)
                    return Auth.Error(400, "Password must be at least 8 characters long.");
                customer.Password = body.NewPassword;
                return Results.Json(true);
            });

            // AuthenticationService.GetSecurityQuestionsAsync: the questions offered.
            app.MapGet("/micro/v1.0/authentication/security-question", () =>
                Results.Json(new { securityQuestions = Store.SecurityQuestions }, Store.Json));

            // AuthenticationService.GetSelectedSecurityQuestion_Micro: the signed-in customer's questions, without answers.
            app.MapGet("/micro/v1.0/authentication/security-question/user", (HttpRequest request) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var answers = AnswersOf(customer);
                return Results.Json(new
                {
                    securityQuestions = answers.Select(a => new { a.Sequence, a.Question }),
                    summary = Summary(answers),
                }, Store.Json);
            });

            // AuthenticationService.UpdateSelectedSecurityQuestion_Micro: UpdateSelectedSecurityRequest {request:[{sequence, question, answer}]}.
            app.MapPut("/micro/v1.0/authentication/security-question/user", (HttpRequest request, SecurityAnswersChange body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var answers = AnswersOf(customer);
                foreach (var change in body?.Request ?? new List<SecurityAnswer>())
                {
                    if (change.Sequence < 1 || change.Sequence > 4) return Auth.Error(400, "A security question's sequence is 1 to 4.");
                    if (!Store.SecurityQuestions.Any(q => q.IsActive && q.Value == change.Question)) return Auth.Error(400, "Please select a security question.");
                    if (answers.Any(a => a.Sequence != change.Sequence && a.Question == change.Question)) return Auth.Error(400, "That security question is already in use.");
                    var answer = change.Answer?.Trim();
                    if (answer == null || answer.Length < 5 || answer.Length > 50) return Auth.Error(400, "Answers must be 5 to 50 characters.");
                    answers.RemoveAll(a => a.Sequence == change.Sequence);
                    answers.Add(new SecurityAnswer { Sequence = change.Sequence, Question = change.Question, Answer = answer, UpdateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") });
                }
                answers.Sort((a, b) => a.Sequence.CompareTo(b.Sequence));
                return Results.Json(new
                {
                    securityQuestions = answers.Select(a => new { userId = customer.Username, a.Sequence, answer = (string)null, a.UpdateTime, value = a.Question }),
                    summary = Summary(answers),
                }, Store.Json);
            });

            // CustomerService.UpdateEmailAsync: a JSON string. The new address must be verified at the next sign-in.
            app.MapPut("/micro/v1.0/customer/email-address", (HttpRequest request, [FromBody] string email) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (string.IsNullOrWhiteSpace(email) || !Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[A-Za-z]{2,}$"))
                    return Auth.Error(400, "Please enter a valid email address.");
                customer.Email = email.Trim();
                customer.RequiresEmailVerification = true;
                customer.VerificationSentTo = customer.Email;
                return Results.Ok();
            });

            // CustomerService.UpdatePhoneNumbersAsync: one PhoneNumberInfo {type, number, extension} a call; number "0" clears it.
            app.MapPut("/micro/v1.0/customer/phone", (HttpRequest request, Phone phone) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (!new[] { "home", "cell", "work" }.Contains(phone?.Type?.ToLowerInvariant())) return Auth.Error(400, "A phone type is home, cell or work.");
                if (phone.Number != "0" && !Regex.IsMatch(phone.Number ?? string.Empty, @"^\d{10}$")) return Auth.Error(400, "Please enter a valid 10-digit phone number.");
                SetPhone(customer, phone);
                return Results.Ok();
            });

            // AccountService.UpdateMailingAddressForContractAccount: UpdateMailingAddressRequest {skipDqm, line_1, ..., care_of}.
            app.MapPut("/micro/v1.0/account/{contractAccountId}/mailing-address", (HttpRequest request, string contractAccountId, Address address) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var account = Store.Account(contractAccountId);
                if (account == null || !customer.Accounts.Contains(account.ContractAccountId)) return Auth.Error(404, "Account not found.");
                if (string.IsNullOrWhiteSpace(address?.Line1) || string.IsNullOrWhiteSpace(address.City) || string.IsNullOrWhiteSpace(address.PostalCode))
                    return Auth.Error(400, "Your mailing address is invalid. Please try again.");
                account.MailingAddress = address;
                return Results.NoContent();
            });

            // AddressService.MailingValidateAddress: {address1, address2, city, postalCode, stateOrProvince, country}.
            // A deliverable US address (a house number and street, or a PO box) comes back standardized; any other answers 404.
            app.MapPost("/micro/v1.0/address/mailing/validate", (MailingAddress body) =>
            {
                var street = Regex.Replace(body?.Address1 ?? string.Empty, @"\s+", " ").Trim();
                var zip = Regex.Match(body?.PostalCode ?? string.Empty, @"^(\d{5})(-?\d{4})?$");
                if (!Regex.IsMatch(street, @"^(\d+\s+\S|P\.?\s?O\.?\s+Box\s+\d+)", RegexOptions.IgnoreCase) || string.IsNullOrWhiteSpace(body.City) || !zip.Success
                    || body.Country != "US" || !Store.States.ContainsKey(body.StateOrProvince ?? string.Empty))
                    return Auth.Error(404, "Your mailing address is invalid. Please try again.");
                return Results.Json(new
                {
                    isValid = true,
                    address = new MailingAddress
                    {
                        Address1 = street.ToUpperInvariant(),
                        Address2 = Regex.Replace(body.Address2 ?? string.Empty, @"\s+", " ").Trim().ToUpperInvariant(),
                        City = body.City.Trim().ToUpperInvariant(),
                        PostalCode = zip.Groups[1].Value,
                        StateOrProvince = body.StateOrProvince,
                        Country = body.Country,
                    },
                }, Store.Json);
            });

            // AddressService.GetStates / GetCountry: code → name; the app shows the codes.
            app.MapGet("/micro/v1.0/address/state/list", () => Results.Json(Store.States));
            app.MapGet("/micro/v1.0/address/country/list", () => Results.Json(Store.Countries));
        }

        /// <summary>The customer of this contract account when the name on its bill matches (case and spacing aside).</summary>
        private static Customer Lookup(string nameOnBill, string contractAccountNumber)
        {
            var account = Store.Account(contractAccountNumber);
            string Name(string name) => Regex.Replace(name ?? string.Empty, @"\s+", " ").Trim();
            if (account == null || !string.Equals(Name(account.NameOnBill), Name(nameOnBill), StringComparison.OrdinalIgnoreCase)) return null;
            return Store.OwnerOf(account.ContractAccountId);
        }

        private static void SetPhone(Customer customer, Phone phone)
        {
            var type = phone.Type.ToLowerInvariant();
            customer.Phones.RemoveAll(p => string.Equals(p.Type, type, StringComparison.OrdinalIgnoreCase));
            if (phone.Number != "0") customer.Phones.Add(new Phone { Type = type, Number = phone.Number, Extension = phone.Extension });
        }

        private static List<SecurityAnswer> AnswersOf(Customer customer)
        {
            if (!Store.SecurityAnswers.TryGetValue(customer.BpId, out var answers)) Store.SecurityAnswers[customer.BpId] = answers = new List<SecurityAnswer>();
            return answers;
        }

        private static object Summary(List<SecurityAnswer> answers) => new
        {
            securityQuestionsSet = answers.Count,
            minimumSecurityQuestionsRequired = 4,
            availableSequences = Enumerable.Range(1, 4).Where(s => answers.All(a => a.Sequence != s)),
        };
    }

    public class SecurityQuestionInfo
    {
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public string Value { get; set; }
    }

    public class SecurityAnswer
    {
        public int Sequence { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public string UpdateTime { get; set; }
    }

    public class SentMail
    {
        public string To { get; set; }
        public string Kind { get; set; }
        public string Username { get; set; }
    }

    /// <summary>The app's DTO.Request.CreateAccountRequest.</summary>
    public class CreateProfileRequest
    {
        public string Email { get; set; }
        public CreateProfileCustomer Customer { get; set; }
        public CreateProfileCredentials CustomerCredentials { get; set; }
        public Phone Phone { get; set; }
    }

    public class CreateProfileCustomer
    {
        public long ContractAccountNumber { get; set; }
        public string NameOnBill { get; set; }
    }

    public class CreateProfileCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>The app's UpdateUsernameRequest.</summary>
    public class UsernameChange
    {
        public string NewUsername { get; set; }
        public string Password { get; set; }
    }

    /// <summary>The app's UpdatePasswordRequest.</summary>
    public class PasswordChange
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    /// <summary>The app's UpdateSelectedSecurityRequest.</summary>
    public class SecurityAnswersChange
    {
        public List<SecurityAnswer> Request { get; set; }
        public bool Update { get; set; }
    }

    /// <summary>The app's MailingAddressModel.</summary>
    public class MailingAddress
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string StateOrProvince { get; set; }
        public string Country { get; set; }
    }
}
