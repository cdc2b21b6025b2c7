// Stands in for the utility's notification service (micro API notification/...): each contract account's
// notification preferences (type × channel, seeded from stubs/Backend/data/notifications.json), usage-alert
// eligibility from the account's bills, push enrolment per device token, the contact-us feedback e-mails, and
// the customer interaction records (customer/interaction) the app writes after such changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Notification preferences by contract account, made on first use from the defaults and the seed.</summary>
        public static Dictionary<string, List<Preference>> Preferences { get; } = new Dictionary<string, List<Preference>>();

        /// <summary>Seeded preferences by contract account: only what differs from the defaults.</summary>
        public static Dictionary<string, List<Preference>> SeededPreferences { get; set; }

        /// <summary>Push enrolment of each device, by its device token.</summary>
        public static Dictionary<string, DeviceStatus> Devices { get; } = new Dictionary<string, DeviceStatus>();

        /// <summary>Contact-us messages sent to customer care (notification/).</summary>
        public static List<Feedback> Feedback { get; } = new List<Feedback>();

        /// <summary>Interaction records as the app posts them, by the customer's bpId.</summary>
        public static Dictionary<string, List<JsonObject>> Interactions { get; } = new Dictionary<string, List<JsonObject>>();

        public static void LoadNotifications(string dataFolder)
        {
            SeededPreferences = Read<NotificationData>(Path.Combine(dataFolder, "notifications.json")).Preferences;
            Preferences.Clear();
            Devices.Clear();
            Feedback.Clear();
            Interactions.Clear();
        }

        /// <summary>The channels the app offers for each preference type.</summary>
        private static readonly (string Type, string Channel)[] Channels =
        {
            ("UOUTAGE", "EMAIL"), ("UOUTAGE", "SMS"), ("UOUTAGE", "CALLME"), ("UOUTAGE", "PUSH"),
            ("ACCTSERV", "SMS"), ("ACCTSERV", "PUSH"),
            ("PROMO", "EMAIL"),
            ("USGALT", "EMAIL"), ("USGALT", "SMS"),
            ("BILLING", "EMAIL"), ("BILLING", "SMS"),
        };

        /// <summary>The account's preferences: every type and channel, off unless seeded or changed, to the customer's e-mail and cell.</summary>
        public static List<Preference> PreferencesOf(Customer customer, Account account)
        {
            if (Preferences.TryGetValue(account.ContractAccountId, out var preferences)) return preferences;
            var seeded = SeededPreferences.TryGetValue(account.ContractAccountId, out var list) ? list : new List<Preference>();
            var cell = customer.Phones.FirstOrDefault(p => string.Equals(p.Type, "cell", StringComparison.OrdinalIgnoreCase))?.Number;
            preferences = Channels.Select(c => seeded.FirstOrDefault(s => s.PreferenceType == c.Type && s.Channel == c.Channel) ?? new Preference
            {
                PreferenceType = c.Type,
                Channel = c.Channel,
                ContactValue = c.Channel == "EMAIL" ? customer.Email : c.Channel == "PUSH" ? null : cell,
            }).ToList();
            foreach (var preference in preferences)
            {
                preference.BpId = long.Parse(customer.BpId);
                preference.ContractAccountId = long.Parse(account.ContractAccountId);
            }
            return Preferences[account.ContractAccountId] = preferences;
        }

        private class NotificationData
        {
            public Dictionary<string, List<Preference>> Preferences { get; set; }
        }
    }

    public static class NotificationApi
    {
        public const double MinThreshold = 10, MaxThreshold = 1000;

        public static void Map(WebApplication app)
        {
            // NotificationService.GetPreferencesAsync / GetAllPreferencesForAllAccountpdateAsync: PreferenceResponse.
            app.MapGet("/micro/v1.0/notification/account/{ca}/preferences", (HttpRequest request, string ca) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var account = AccountOf(customer, ca);
                if (account == null) return Auth.Error(404, "This account was not found on your profile.");
                var sets = Store.PreferencesOf(customer, account).GroupBy(p => p.PreferenceType)
                    .Select(set => new { preferenceType = set.Key, preferences = set });
                return Results.Json(new { preferenceSets = sets }, Store.Json);
            });

            // NotificationService.GetUsageAlertPreferenceAsync: UsageAlertPreferences, from the account's last year of bills.
            app.MapGet("/micro/v1.0/notification/account/{ca}/preferences/usagealerts", (HttpRequest request, string ca) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var account = AccountOf(customer, ca);
                if (account == null) return Auth.Error(404, "This account was not found on your profile.");
                var bills = account.Statements.OrderByDescending(s => s.StatementDate).Take(12).ToList();
                var eligible = account.Status == "Active" && bills.Count > 0;
                return Results.Json(new
                {
                    isEligible = eligible,
                    ineligibleReason = eligible ? null : "Bill notifications need an active account with at least one bill.",
                    suggestedThreshold = eligible ? (double?)Math.Min(MaxThreshold, Math.Ceiling(bills.Max(b => b.Amount) / 10) * 10) : null,
                    minThreshold = MinThreshold,
                    maxThreshold = MaxThreshold,
                }, Store.Json);
            });

            // NotificationService.UpdatePreferenceAsync(pref, ca, token): one NotificationPreference; 204.
            app.MapPut("/micro/v1.0/notification/account/{ca}/preference", (HttpRequest request, string ca, Preference body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var account = AccountOf(customer, ca);
                if (account == null) return Auth.Error(404, "This account was not found on your profile.");
                return Apply(customer, new[] { account }, new[] { body });
            });

            // NotificationService.UpdatePreferenceForAllAccountsAsync: one account's preference sets, applied to every account of the customer.
            app.MapPut("/micro/v1.0/notification/preferences", (HttpRequest request, List<PreferenceSet> body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var preferences = (body ?? new List<PreferenceSet>()).SelectMany(set => set.Preferences ?? new List<Preference>()).ToList();
                return Apply(customer, Store.AccountsOf(customer).ToList(), preferences);
            });

            // PushNotificationDevice.Enroll / Unenroll: MobileDeviceStatus; answers a JSON bool.
            app.MapPost("/micro/v1.0/notification/device/status/{change}", (HttpRequest request, string change, DeviceStatus body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (change != "enroll" && change != "unenroll") return Results.NotFound();
                if (string.IsNullOrWhiteSpace(body?.MobileDeviceToken)) return Auth.Error(400, "A device token is required.");
                Store.Devices[body.MobileDeviceToken] = new DeviceStatus
                {
                    MobileDeviceToken = body.MobileDeviceToken,
                    DeviceType = body.DeviceType,
                    BpId = long.Parse(customer.BpId),
                    Enrolled = change == "enroll",
                    StatusDate = DateTimeOffset.Now,
                };
                return Results.Json(true);
            });

            // NotificationService.SubmitFeebackFormAsync (contact us): NotificationFeeback → NotificationFeebackResponse. Guests may send it.
            app.MapPost("/micro/v1.0/notification/", (HttpRequest request, Feedback body) =>
            {
                if (string.IsNullOrWhiteSpace(body?.SendTo) || string.IsNullOrWhiteSpace(body.EmailSubject) || string.IsNullOrWhiteSpace(body.MessageBody))
                    return Auth.Error(400, "A message needs a recipient, a subject and a body.");
                body.CustomerBpId = Auth.Customer(request)?.BpId ?? body.CustomerBpId;
                body.Id = Guid.NewGuid().ToString("N");
                Store.Feedback.Add(body);
                return Results.Json(new { success = true, status = 200, message = "Your message was sent.", resolution = string.Empty, mb_ids = new[] { body.Id } });
            });

            // CustomerService.CreateCustomerInteractionAsync (CreateCustomerInteractionRequest): kept per customer; the app reads no answer.
            app.MapPost("/micro/v1.0/customer/interaction", (HttpRequest request, JsonObject body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (string.IsNullOrWhiteSpace((string)body?["InteractionRecordReasonID"])) return Auth.Error(400, "A reason is required.");
                if (!Store.Interactions.TryGetValue(customer.BpId, out var records)) Store.Interactions[customer.BpId] = records = new List<JsonObject>();
                records.Add(body);
                return Results.Json(new { });
            });
        }

        private static Account AccountOf(Customer customer, string ca) => customer.Accounts.Contains(ca) ? Store.Account(ca) : null;

        /// <summary>Stores each change on the matching type and channel of every account given; 204.</summary>
        private static IResult Apply(Customer customer, IList<Account> accounts, IList<Preference> changes)
        {
            foreach (var change in changes)
            {
                if (change?.IsSubscribed == true && change.Channel != "PUSH" && string.IsNullOrWhiteSpace(change.ContactValue))
                    return Auth.Error(400, change.Channel == "EMAIL" ? "An e-mail address is required for e-mail notifications." : "A phone number is required for text and call notifications.");
                var threshold = change?.Attributes?.GetValueOrDefault("threshold");
                if (change?.IsSubscribed == true && change.PreferenceType == "USGALT"
                    && !(double.TryParse(threshold, out var amount) && amount >= MinThreshold && amount <= MaxThreshold))
                    return Auth.Error(400, $"Enter an amount from ${MinThreshold} to ${MaxThreshold}.");
            }
            foreach (var account in accounts)
            {
                var preferences = Store.PreferencesOf(customer, account);
                foreach (var change in changes)
                {
                    var preference = preferences.FirstOrDefault(p => p.PreferenceType == change?.PreferenceType && p.Channel == change.Channel);
                    if (preference == null) return Auth.Error(400, $"There is no {change?.Channel} {change?.PreferenceType} notification.");
                    if (preference.Channel == "PUSH")
                    {
                        // One preference for all the customer's phones: on while any device token is subscribed.
                        var tokens = (change.MobileDeviceTokens ?? new List<string>()).Where(t => !string.IsNullOrWhiteSpace(t));
                        preference.MobileDeviceTokens = change.IsSubscribed
                            ? preference.MobileDeviceTokens.Union(tokens).ToList()
                            : preference.MobileDeviceTokens.Except(tokens).ToList();
                        preference.IsSubscribed = preference.MobileDeviceTokens.Count > 0;
                        preference.ContactValue = preference.MobileDeviceTokens.LastOrDefault();
                    }
                    else
                    {
                        preference.IsSubscribed = change.IsSubscribed;
                        preference.ContactValue = change.ContactValue ?? preference.ContactValue;
                    }
                    preference.DoNotDisturb = change.DoNotDisturb;
                    preference.DoNotDisturbStart = change.DoNotDisturb ? change.DoNotDisturbStart : null;
                    preference.DoNotDisturbEnd = change.DoNotDisturb ? change.DoNotDisturbEnd : null;
                    if (change.TermsAcceptedDate != null)
                    {
                        preference.TermsAcceptedDate = change.TermsAcceptedDate;
                        preference.TermsAcceptedStatus = change.TermsAcceptedStatus;
                    }
                    if (change.PreferenceType == "USGALT") preference.Attributes = new Dictionary<string, string>(change.Attributes ?? new Dictionary<string, string>());
                    preference.SourceSystem = change.SourceSystem;
                    preference.LastUpdated = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                }
            }
            return Results.NoContent();
        }
    }

    /// <summary>The app's NotificationPreference, as stored.</summary>
    public class Preference
    {
        public long BpId { get; set; }
        public long ContractAccountId { get; set; }
        public long SourceId { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string SourceSystem { get; set; }
        public string PreferenceType { get; set; }
        public string Channel { get; set; }
        public string ContactType { get; set; }
        public int ContactFrequency { get; set; }
        public string ContactValue { get; set; }
        public bool IsSubscribed { get; set; }
        public string TermsAcceptedDate { get; set; }
        public int TermsAcceptedStatus { get; set; }
        public string CreatedDate { get; set; }
        public string LastUpdated { get; set; }
        public bool DoNotDisturb { get; set; }
        public string DoNotDisturbStart { get; set; }
        public string DoNotDisturbEnd { get; set; }
        public string MobileDevice { get; set; }
        public string SapId { get; set; }
        public List<string> MobileDeviceTokens { get; set; } = new List<string>();
        public double PrimaryBpId { get; set; }

        /// <summary>Always an object: the app writes attributes["threshold"] of a usage alert without a null check.</summary>
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>The app's NotificationPreferenceSet / UpdatePreferenceRequest.</summary>
    public class PreferenceSet
    {
        public string PreferenceType { get; set; }
        public List<Preference> Preferences { get; set; }
    }

    /// <summary>The app's MobileDeviceStatus.</summary>
    public class DeviceStatus
    {
        public string MobileDeviceToken { get; set; }
        public DateTimeOffset? StatusDate { get; set; }
        public long? BpId { get; set; }
        public string DeviceType { get; set; }
        public bool Enrolled { get; set; }
        public string StatusChange { get; set; }
    }

    /// <summary>The app's NotificationFeeback: a message to customer care.</summary>
    public class Feedback
    {
        public string Id { get; set; }
        public string CustomerBpId { get; set; }
        public string AccountNumber { get; set; }
        public string UniqueId { get; set; }
        public string BatchId { get; set; }
        public string CompanyCode { get; set; }
        public string MessageChannel { get; set; }
        public string SendTo { get; set; }
        public string BusinessCategory { get; set; }
        public string BusinessSubCategory { get; set; }
        public string MessageBody { get; set; }
        public string EmailSubject { get; set; }
    }
}
