// Stands in for the utility's outage management system and address service (micro API outage/..., address/...,
// account/{acct}/device-locations, legacy Outage/Statuses), seeded from stubs/Backend/data/outages.json: the
// service points (device locations) with where they are and the circuit that feeds them, the outages on those
// circuits, and the subscriptions to outage updates. A report at a service point joins the outage on its circuit
// or starts one there; later event and status queries show it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Service points: one per meter at a premise, on a contract account or (a neighbour's) on none.</summary>
        public static List<DeviceLocation> DeviceLocations { get; set; }

        /// <summary>Outages now on the map.</summary>
        public static List<Outage> Outages { get; set; }

        /// <summary>Who asked for updates on which outage (subscribe/order) or service point (subscribe).</summary>
        public static List<OutageSubscription> OutageSubscriptions { get; set; }

        public static void LoadOutages(string dataFolder)
        {
            var data = Read<OutageData>(Path.Combine(dataFolder, "outages.json"));
            var now = DateTime.Now;
            foreach (var outage in data.Outages)
            {
                outage.Start = now.AddMinutes(-outage.StartedMinutesAgo);
                outage.LastUpdated = now.AddMinutes(-outage.UpdatedMinutesAgo);
                outage.EstimatedRestore = outage.RestoreInMinutes == null ? (DateTime?)null : now.AddMinutes(outage.RestoreInMinutes.Value);
            }
            DeviceLocations = data.DeviceLocations;
            Outages = data.Outages;
            OutageSubscriptions = new List<OutageSubscription>();
        }

        public static DeviceLocation DeviceLocation(string deviceLocationId) =>
            DeviceLocations.FirstOrDefault(d => d.DeviceLocationId.ToString() == deviceLocationId?.Trim());

        public static Outage OutageAt(DeviceLocation point) =>
            Outages.FirstOrDefault(o => o.DeviceLocations.Contains(point.DeviceLocationId));

        private class OutageData
        {
            public List<DeviceLocation> DeviceLocations { get; set; }
            public List<Outage> Outages { get; set; }
        }
    }

    public class DeviceLocation
    {
        public long DeviceLocationId { get; set; }
        public string PremiseId { get; set; }

        /// <summary>The contract account billed for it, or null.</summary>
        public string ContractAccountId { get; set; }
        public string MeterId { get; set; }

        /// <summary>"E" electric, "G" gas.</summary>
        public string ServiceType { get; set; }
        public Address ServiceAddress { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>The circuit that feeds it: one fault puts every point on it out.</summary>
        public string Circuit { get; set; }

        public bool IsElectric => ServiceType == "E" || ServiceType == "Both";
    }

    public class Outage
    {
        public string OutageEventId { get; set; }
        public string Name { get; set; }
        public string Circuit { get; set; }
        public string Status { get; set; }
        public string Cause { get; set; }
        public bool Planned { get; set; }
        public string OrderType { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int CustomersAffected { get; set; }

        /// <summary>The service points known to be out (customers affected also counts those no one reported).</summary>
        public List<long> DeviceLocations { get; set; } = new List<long>();
        public List<OutageReport> Reports { get; set; } = new List<OutageReport>();

        public DateTime Start { get; set; }
        public DateTime LastUpdated { get; set; }

        /// <summary>Estimated restoration, null until there is one.</summary>
        public DateTime? EstimatedRestore { get; set; }

        // Seed only: times as minutes from the moment the data is loaded.
        public double StartedMinutesAgo { get; set; }
        public double UpdatedMinutesAgo { get; set; }
        public double? RestoreInMinutes { get; set; }
    }

    public class OutageReport
    {
        public long DeviceLocationId { get; set; }

        /// <summary>The reporting customer's account, or null for a guest.</summary>
        public string ContractAccountId { get; set; }
        public string CallbackPhoneNumber { get; set; }
        public DateTime ReportedAt { get; set; }
    }

    public class OutageSubscription
    {
        /// <summary>The outage (subscribe/order) or null.</summary>
        public string OrderId { get; set; }

        /// <summary>The service point (subscribe) or null.</summary>
        public long? DeviceLocationId { get; set; }

        /// <summary>"EMAIL" or "SMS".</summary>
        public string Channel { get; set; }
        public string Target { get; set; }
    }

    /// <summary>The app's LegacyCreateOutageRequest, as both report calls post it.</summary>
    public class OutageReportRequest
    {
        public string UsagePointId { get; set; }
        public string MeterId { get; set; }
        public string CompleteAddress { get; set; }
        public string CallbackPhoneNumber { get; set; }
        public string AddressID { get; set; }
        public string OutageTypeCode { get; set; }
        public string SessionId { get; set; }
        public string TransactionId { get; set; }
    }

    /// <summary>The app's OutageNotificationSubscriptionRequest and OutageNotificationSubscriptionWithEventIDRequest.</summary>
    public class OutageSubscriptionRequest
    {
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public long? DeviceLocationId { get; set; }
        public string OrderId { get; set; }
    }

    /// <summary>The app's VerifyAddressMicroRequest.</summary>
    public class AddressRequest
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
    }

    public static class OutageApi
    {
        private static readonly Regex Email = new Regex(@"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$");

        public static void Map(WebApplication app)
        {
            // OutageService.GetOutageEventsAsync (the outage timer, from the start on): the app's OutageEvents.
            app.MapGet("/micro/v1.0/outage/event", () => Results.Json(new
            {
                outageMapEvents = Store.Outages.Select(Event),
                mapEvents = new object[0],
                outageMapDownTime = (object)null,
                lastUpdated = DateTimeOffset.Now,
            }, Store.Json));

            // OutageService.GetOutageStatusForUsagePointAsync: the app's OutageStatusMicroResponse; a blank status is no outage.
            app.MapGet("/micro/v1.0/outage/device-location/{deviceLocationId}", (HttpRequest request, string deviceLocationId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var point = Store.DeviceLocation(deviceLocationId);
                if (point == null || !customer.Accounts.Contains(point.ContractAccountId)) return Auth.Error(404, "This service address isn't on your accounts.");
                return Results.Json(new { status = Status(Store.OutageAt(point)) }, Store.Json);
            });

            // LegacyOutageService / OutageService.GetOutageStatusesAsync (legacy Outage/Statuses): the outages at the
            // signed-in customer's service points (the app only counts them).
            app.MapGet("/SelfService/Outage/Statuses/{version}", (HttpRequest request) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var outages = Store.DeviceLocations.Where(d => customer.Accounts.Contains(d.ContractAccountId))
                    .Select(Store.OutageAt).Where(o => o != null).Distinct();
                return Results.Json(new
                {
                    outageStatuses = outages.Select(o => new
                    {
                        id = o.OutageEventId,
                        o.Name,
                        o.Cause,
                        subcause = string.Empty,
                        estimatedRestoreDateTime = o.EstimatedRestore ?? DateTime.MinValue,
                        startDateTime = o.Start,
                    }),
                }, Store.Json);
            });

            // AccountService.GetUsagePoints: the account's service points, the app's DeviceLocationsResponse.
            app.MapGet("/micro/v1.0/account/{contractAccountId}/device-locations", (HttpRequest request, string contractAccountId, string serviceType) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (!customer.Accounts.Contains(contractAccountId)) return Auth.Error(404, "This account isn't one of yours.");
                var points = Store.DeviceLocations.Where(d => d.ContractAccountId == contractAccountId
                    && (string.IsNullOrEmpty(serviceType) || d.ServiceType == serviceType || d.ServiceType == "Both"));
                return Results.Json(new
                {
                    deviceLocations = points.Select(d => new
                    {
                        d.DeviceLocationId,
                        d.MeterId,
                        disconnectedIndicator = false,
                        d.ServiceType,
                        d.ServiceAddress,
                    }),
                }, Store.Json);
            });

            // OutageService.ReportAuthenticatedOutageAsync: the signed-in customer reports at one of their service points.
            // Answers the app's ReportAuthenticateOutageResponse.
            app.MapPost("/micro/v1.0/outage/report", (HttpRequest request, OutageReportRequest body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var point = Store.DeviceLocation(body?.UsagePointId);
                if (point == null || !customer.Accounts.Contains(point.ContractAccountId)) return Auth.Error(404, "This service address isn't on your accounts.");
                return Report(point, point.ContractAccountId, body.CallbackPhoneNumber,
                    outage => Results.Json(new { success = true, message = $"Outage {outage.OutageEventId} reported." }, Store.Json));
            });

            // OutageService.ReportUnAuthenticatedOutageAsync: a guest reports at a verified address (its device location id),
            // with the session id and the transaction id the app computed from it. No content on success.
            app.MapPost("/micro/v1.0/outage/report/anonymous", (OutageReportRequest body) =>
            {
                if (!GuestSessionApi.IsValid(body?.SessionId, body?.TransactionId))
                    return Auth.Error(401, "Your session has expired. Please start again.");
                var point = Store.DeviceLocation(body.AddressID);
                if (point == null) return Auth.Error(404, "We can't find this service address.");
                return Report(point, null, body.CallbackPhoneNumber, outage => Results.NoContent());
            });

            // OutageService.SubscribeToNotificationsWithDeviceLocationIDAsync: text updates for the outage at a service point.
            app.MapPost("/micro/v1.0/outage/preference/subscribe", (OutageSubscriptionRequest body) =>
            {
                var point = Store.DeviceLocation(body?.DeviceLocationId?.ToString());
                if (point == null) return Auth.Error(404, "We can't find this service address.");
                var targets = Targets(body);
                if (targets.Count == 0) return Auth.Error(400, "An email address or phone number is required.");
                foreach (var target in targets.Where(t => t.Valid))
                    Store.OutageSubscriptions.Add(new OutageSubscription { DeviceLocationId = point.DeviceLocationId, Channel = target.Channel, Target = target.Value });
                return targets.All(t => t.Valid) ? Results.NoContent() : Auth.Error(400, "Please enter a valid email address or 10-digit phone number.");
            });

            // OutageService.SubscribeToNotificationsWithEventIdAsync: email and/or text updates for one outage on the map.
            // Answers the app's OutageNotificationSubscriptionResponse, one entry per target.
            app.MapPost("/micro/v1.0/outage/preference/subscribe/order", (OutageSubscriptionRequest body) =>
            {
                var targets = Targets(body);
                if (targets.Count == 0) return Auth.Error(400, "An email address or phone number is required.");
                var outage = Store.Outages.FirstOrDefault(o => o.OutageEventId == body.OrderId);
                var response = new List<object>();
                foreach (var target in targets)
                {
                    var success = outage != null && target.Valid;
                    if (success)
                        Store.OutageSubscriptions.Add(new OutageSubscription { OrderId = outage.OutageEventId, Channel = target.Channel, Target = target.Value });
                    response.Add(new { success, id = Guid.NewGuid().ToString("N"), target = target.Value });
                }
                return Results.Json(new { response }, Store.Json);
            });

            // AddressService.GetAddressSuggestions (no token): the CloudSearch query "(word |word*) ..." the app builds
            // from the typed street; every word must begin a word of a served address (service points and premises).
            app.MapGet("/micro/v1.0/address/service/search", (string q) =>
            {
                var words = Regex.Matches(q ?? string.Empty, @"\(([^ |()]+) \|").Select(m => m.Groups[1].Value).ToList();
                var places = Store.DeviceLocations.Select(d => (d.PremiseId, d.ServiceAddress))
                    .Concat(Store.Premises.Select(p => (PremiseId: p.PremiseId.ToString(), p.ServiceAddress)));
                var hits = words.Count == 0 ? new List<(string PremiseId, Address ServiceAddress)>() : places
                    .Where(d => words.All(w => Words(FullAddress(d.ServiceAddress)).Any(a => a.StartsWith(Normalize(w)))))
                    .GroupBy(d => FullAddress(d.ServiceAddress)).Select(g => g.First()).Take(10).ToList();
                return Results.Json(new
                {
                    hits = new
                    {
                        hit = hits.Select(d =>
                        {
                            var line1 = d.ServiceAddress.Line1.Split(' ', 2);
                            return new
                            {
                                id = d.PremiseId,
                                fields = new
                                {
                                    house = line1[0],
                                    street = line1.Length > 1 ? line1[1] : string.Empty,
                                    unit = d.ServiceAddress.Line2,
                                    city = d.ServiceAddress.City,
                                    state = d.ServiceAddress.State,
                                    postal = d.ServiceAddress.PostalCode,
                                    full_address = FullAddress(d.ServiceAddress),
                                },
                            };
                        }),
                    },
                });
            });

            // AddressService.GetElectricServiceList (the guest report's address check): the electric service points at
            // that street address, city and ZIP (and unit, when one is given). The app's ServiceAddressResponse.
            app.MapPost("/micro/v1.0/address/electriclist", (AddressRequest body) =>
            {
                if (string.IsNullOrWhiteSpace(body?.Address1) || string.IsNullOrWhiteSpace(body.City) || string.IsNullOrWhiteSpace(body.PostalCode))
                    return Auth.Error(400, "Street address, city and ZIP code are required.");
                var found = Store.DeviceLocations.Where(d => d.IsElectric
                    && Normalize(d.ServiceAddress.Line1) == Normalize(body.Address1)
                    && Normalize(d.ServiceAddress.City) == Normalize(body.City)
                    && d.ServiceAddress.PostalCode == body.PostalCode.Trim()
                    && (string.IsNullOrWhiteSpace(body.Address2) || Normalize(d.ServiceAddress.Line2) == Normalize(body.Address2)));
                return Results.Json(new
                {
                    serviceAddresses = found.Select(d => new
                    {
                        address1 = d.ServiceAddress.Line1,
                        address2 = d.ServiceAddress.Line2,
                        city = d.ServiceAddress.City,
                        postalCode = d.ServiceAddress.PostalCode,
                        premiseId = d.PremiseId,
                        deviceLocationId = d.DeviceLocationId.ToString(),
                    }),
                    errorCode = (string)null,
                }, Store.Json);
            });
        }

        /// <summary>
        /// A report at a service point: one already in an outage is told so (code 204, which the app answers with the
        /// message and its confirmation); otherwise it joins the outage on its circuit, or starts one there.
        /// </summary>
        private static IResult Report(DeviceLocation point, string contractAccountId, string phone, Func<Outage, IResult> answer)
        {
            var digits = new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits.Length != 10) return Auth.Error(400, "Please enter a valid 10-digit phone number.");
            if (!point.IsElectric) return Auth.Error(400, "Gas service outages can't be reported here. Please call us.");
            if (Store.OutageAt(point) != null)
                return Auth.Error(409, "An outage has already been reported at this address. We'll keep you posted on its restoration.", 204);

            var now = DateTime.Now;
            var outage = Store.Outages.FirstOrDefault(o => o.Circuit == point.Circuit);
            if (outage == null)
            {
                outage = new Outage
                {
                    OutageEventId = "OE-" + (Store.Outages.Select(o => int.Parse(o.OutageEventId.Substring(3))).DefaultIfEmpty(1000).Max() + 1),
                    Name = point.ServiceAddress.City,
                    Circuit = point.Circuit,
                    Status = "Outage reported",
                    Cause = "Under investigation",
                    OrderType = "Outage",
                    Latitude = point.Latitude,
                    Longitude = point.Longitude,
                    Start = now,
                };
                Store.Outages.Add(outage);
            }
            outage.DeviceLocations.Add(point.DeviceLocationId);
            outage.CustomersAffected++;
            outage.LastUpdated = now;
            outage.Reports.Add(new OutageReport { DeviceLocationId = point.DeviceLocationId, ContractAccountId = contractAccountId, CallbackPhoneNumber = digits, ReportedAt = now });
            return answer(outage);
        }

        /// <summary>One outage as the app's OutageMapEvent; an unknown restoration is DateTime.MinValue ("To Be Determined").</summary>
        private static object Event(Outage outage)
        {
            var points = outage.DeviceLocations.Select(id => Store.DeviceLocation(id.ToString())).Where(d => d != null)
                .Select(d => new { latitude = d.Latitude, longitude = d.Longitude }).Distinct().ToList();
            if (points.Count == 0) points.Add(new { latitude = outage.Latitude, longitude = outage.Longitude });
            return new
            {
                outage.OutageEventId,
                outage.Name,
                outage.Status,
                outage.Cause,
                startDateTime = outage.Start,
                estimatedRestoreDateTime = outage.EstimatedRestore ?? DateTime.MinValue,
                outage.LastUpdated,
                outage.CustomersAffected,
                outage.Latitude,
                outage.Longitude,
                points,
                boundingBox = new
                {
                    max = new { latitude = points.Max(p => p.latitude), longitude = points.Max(p => p.longitude) },
                    min = new { latitude = points.Min(p => p.latitude), longitude = points.Min(p => p.longitude) },
                },
                outage.Planned,
                outage.OrderType,
            };
        }

        /// <summary>The outage at a service point as the app's OutageStatusMicroModel (with its spelling), blank for none.</summary>
        private static object Status(Outage outage) => new
        {
            status = outage?.Status ?? string.Empty,
            cause = outage?.Cause ?? string.Empty,
            subCause = string.Empty,
            startTime = outage?.Start ?? DateTime.MinValue,
            etr = outage?.EstimatedRestore ?? DateTime.MinValue,
            lastUpdated = outage?.LastUpdated ?? DateTime.MinValue,
            latitude = outage?.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
            longitude = outage?.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
            outageEventToken = outage?.OutageEventId ?? string.Empty,
            outagteEventId = outage?.OutageEventId ?? string.Empty,
            customersAffected = outage?.CustomersAffected.ToString() ?? string.Empty,
            planned = outage?.Planned ?? false,
            orderType = outage?.OrderType ?? string.Empty,
        };

        private static List<(string Channel, string Value, bool Valid)> Targets(OutageSubscriptionRequest body)
        {
            var targets = new List<(string Channel, string Value, bool Valid)>();
            if (!string.IsNullOrWhiteSpace(body?.Email)) targets.Add(("EMAIL", body.Email.Trim(), Email.IsMatch(body.Email.Trim())));
            if (!string.IsNullOrWhiteSpace(body?.PhoneNumber)) targets.Add(("SMS", body.PhoneNumber, Regex.IsMatch(body.PhoneNumber, @"^\d{10}$")));
            return targets;
        }

        private static string FullAddress(Address address) =>
            $"{address.Line1}{(string.IsNullOrEmpty(address.Line2) ? string.Empty : " " + address.Line2)}, {address.City}, {address.State} {address.PostalCode}";

        private static string Normalize(string text) =>
            Regex.Replace(Regex.Replace((text ?? string.Empty).ToUpperInvariant(), @"[^A-Z0-9 ]", string.Empty), @"\s+", " ").Trim();

        private static IEnumerable<string> Words(string text) => Normalize(text).Split(' ');
    }
}
