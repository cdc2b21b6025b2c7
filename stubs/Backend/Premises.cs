// Stands in for the utility's servers (data seeded from stubs/Backend/data/premises.json): premises with their
// installations and occupancy history, the signed-in customer's premises, contract items, starting service
// (move-in, which opens a new contract account), stopping it (move-out), cancelling or moving a pending start,
// invalid move-in dates, personal identifiers, saved start-service applications, the website's sign-on page,
// and the few shared endpoints the start and stop flows call afterwards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class Store
    {
        /// <summary>Every premise the utility serves, occupied or vacant.</summary>
        public static List<Premise> Premises { get; set; }

        /// <summary>Holidays ("MM-dd", every year): no field crew reconnects service then, nor at weekends.</summary>
        public static List<string> Holidays { get; set; }

        /// <summary>Personal identifiers on file, by business partner.</summary>
        public static List<PersonalIdentifier> PersonalIdentifiers { get; set; }

        /// <summary>Saved (unfinished) start-service applications.</summary>
        public static List<Draft> Drafts { get; set; }

        /// <summary>Start-service requests taken (customer/movein), newest last.</summary>
        public static List<MoveIn> MoveIns { get; set; }

        /// <summary>Stop-service requests taken (customer/moveout-stop-service), newest last.</summary>
        public static List<MoveOut> MoveOuts { get; set; }

        /// <summary>Authorized contacts added to contract accounts.</summary>
        public static List<JsonObject> AuthorizedContacts { get; set; }

        public static void LoadPremises(string dataFolder)
        {
            var data = Read<PremiseData>(Path.Combine(dataFolder, "premises.json"));
            Premises = data.Premises;
            Holidays = data.Holidays;
            PersonalIdentifiers = data.PersonalIdentifiers;
            Drafts = data.Drafts;
            MoveIns = new List<MoveIn>();
            MoveOuts = new List<MoveOut>();
            AuthorizedContacts = new List<JsonObject>();
        }

        public static Premise Premise(long premiseId) => Premises.FirstOrDefault(p => p.PremiseId == premiseId);

        /// <summary>The premise a contract account serves (or will serve, for a pending start).</summary>
        public static Premise PremiseOf(string contractAccountId) =>
            Premises.FirstOrDefault(p => p.History.Any(h => h.ContractAccountId == contractAccountId));

        private class PremiseData
        {
            public List<Premise> Premises { get; set; }
            public List<string> Holidays { get; set; }
            public List<PersonalIdentifier> PersonalIdentifiers { get; set; }
            public List<Draft> Drafts { get; set; }
        }
    }

    public class Premise
    {
        public long PremiseId { get; set; }
        public long DeviceLocationId { get; set; }
        public Address ServiceAddress { get; set; }
        public string PremiseType { get; set; }

        /// <summary>"X" while the utility is in storm mode at this premise.</summary>
        public string StormModeAct { get; set; }
        public bool IneligibleForMovein { get; set; }
        public decimal? ReconnectFee { get; set; }
        public List<PremiseInstallation> Installations { get; set; } = new List<PremiseInstallation>();

        /// <summary>Who had service here, oldest first; the last open one is the current (or pending) occupant.</summary>
        public List<Occupancy> History { get; set; } = new List<Occupancy>();

        public Occupancy Current => History.LastOrDefault(h => h.CloseDate == null || h.CloseDate >= DateTime.Today);
    }

    /// <summary>One installation (metered service or leased equipment) at a premise.</summary>
    public class PremiseInstallation
    {
        public long InstallationId { get; set; }

        /// <summary>"10" electric, "20" gas.</summary>
        public string DivisionId { get; set; }
        public bool MoveInEligibility { get; set; } = true;
        public string Fraud { get; set; }
        public string StreetLight { get; set; }
        public string Lease { get; set; }
        public string LeaseType { get; set; }
        public double LeaseAmount { get; set; }
        public string ProcessVariant { get; set; }
        public string DisconnectStatus { get; set; }
        public string DisconnectSource { get; set; }
        public int DisconnectBusinessDays { get; set; }
        public List<string> MeterNumbers { get; set; } = new List<string>();
        public string RateSchedule { get; set; }

        /// <summary>Security deposit held on this installation's contract.</summary>
        public double SecDepositAmt { get; set; }
        public bool IsGreenPowerEligible { get; set; }
        public bool IsSolarChoiceEligible { get; set; }
        public bool IsCarbonBalanceEligible { get; set; }
        public int AvailableSolarBlocks { get; set; }
    }

    public class Occupancy
    {
        public string ContractAccountId { get; set; }
        public DateTime OpenDate { get; set; }
        public DateTime? CloseDate { get; set; }
    }

    public class PersonalIdentifier
    {
        public string BpId { get; set; }

        /// <summary>ZDOB, ZDRLNO, ZFRAUD, ZLAST4, ZMILID, ZPASWD, ZTAXID or ZUBI.</summary>
        public string IdentifierType { get; set; }
        public string IdentifierNo { get; set; }
        public string IdEntryDate { get; set; }
    }

    public class Draft
    {
        public string BpId { get; set; }
        public long PremiseId { get; set; }
        public string ApplicationId { get; set; }
        public DateTime LastUpdated { get; set; }

        /// <summary>The app's StartServiceManager as it posted it.</summary>
        public JsonObject Application { get; set; }
    }

    public class MoveIn
    {
        public string BpId { get; set; }
        public string ContractAccountId { get; set; }
        public long PremiseId { get; set; }
        public DateTime MoveInDate { get; set; }
        public string CustomerRole { get; set; }
        public string MeterAccessNotes { get; set; }
        public List<long> InstallationIds { get; set; }
        public Dictionary<string, string> ProductEnrollments { get; set; }
    }

    public class MoveOut
    {
        public string ContractAccountId { get; set; }
        public DateTime MoveOutDate { get; set; }
        public string StopReason { get; set; }
        public bool LetterOfCredit { get; set; }
        public List<long> InstallationIds { get; set; }
    }

    public static class PremisesApi
    {
        /// <summary>How far ahead service can be stopped, or started (or a pending start moved).</summary>
        public const int DaysAhead = 30;

        /// <summary>How many days back a start can be dated.</summary>
        public const int DaysBack = 3;

        private const string Micro = "/micro/v1.0";
        private static readonly CultureInfo Us = new CultureInfo("en-US");

        public static void Map(WebApplication app)
        {
            // CustomerService.GetPremisesAsync: GET customer/premises/?bpId={bpId}, the customer's contract accounts
            // at their premises. A pending start has a start date ahead; a stopped one has its end date.
            app.MapGet(Micro + "/customer/premises", (HttpRequest request, string bpId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                if (bpId?.Trim('/') != customer.BpId) return Auth.Error(403, "You can only see your own premises.");
                return Results.Json(new
                {
                    premises = Store.AccountsOf(customer).Select(account => new
                    {
                        serviceAddress = account.ServiceAddress,
                        installationAccountNumber = account.ContractAccountId,
                        contractAccountStartDate = Day(account.StartDate)?.ToString("MM/dd/yyyy", Us),
                        contractAccountEndDate = Day(account.StopDate)?.ToString("MM/dd/yyyy", Us),
                    }),
                }, Store.Json);
            });

            // AccountService.GetContractItems: one contract per installation at the account's premise, with the days
            // service can be stopped (an active account) or a pending start moved to. MinValue: not allowed.
            app.MapGet(Micro + "/account/{acct}/contractitems", (HttpRequest request, string acct) =>
            {
                var account = BillingApi.OwnAccount(request, acct, out var refused);
                if (account == null) return refused;
                var premise = Store.PremiseOf(acct);
                if (premise == null) return Results.Json(new { contractItems = new object[0] }, Store.Json);
                var start = Day(account.StartDate) ?? DateTime.MinValue;
                var active = start <= DateTime.Today && Day(account.StopDate) == null;
                var pending = start > DateTime.Today;
                return Results.Json(new
                {
                    contractItems = premise.Installations.Select(installation => new
                    {
                        premiseID = premise.PremiseId,
                        businessAgreementID = acct,
                        secDepositAmt = installation.SecDepositAmt,
                        allowMODteFrom = Stamp(active ? DateTime.Today : DateTime.MinValue),
                        allowMODteTo = Stamp(active ? DateTime.Today.AddDays(DaysAhead) : DateTime.MinValue),
                        allowMIDteFrom = Stamp(pending ? DateTime.Today.AddDays(1) : DateTime.MinValue),
                        allowMIDteTo = Stamp(pending ? DateTime.Today.AddDays(DaysAhead) : DateTime.MinValue),
                    }),
                }, Store.Json);
            });

            // InstallationService.GetPremiseInstallations: the app's PremiseInstallation.
            app.MapGet(Micro + "/installation/premise/{premiseId}/installations", (HttpRequest request, long premiseId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var premise = Store.Premise(premiseId);
                if (premise == null) return Auth.Error(404, "We couldn't find that premise.");
                return Results.Json(Installations(premise), Store.Json);
            });

            // InstallationService.GetPremiseInstallationHistory: who had each installation, and when.
            app.MapGet(Micro + "/installation/premiseId/{premiseId}/installations-history", (HttpRequest request, long premiseId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var premise = Store.Premise(premiseId);
                if (premise == null) return Auth.Error(404, "We couldn't find that premise.");
                return Results.Json(new
                {
                    installations = premise.History.SelectMany(occupancy => premise.Installations.Select(installation => new
                    {
                        premiseId = premise.PremiseId,
                        installationGuid = Guid(installation.InstallationId),
                        installationType = installation.DivisionId == "20" ? "Gas" : "Electric",
                        contractAccountId = long.Parse(occupancy.ContractAccountId),
                        installationId = installation.InstallationId,
                        deviceLocationId = premise.DeviceLocationId,
                        openDate = Stamp(occupancy.OpenDate),
                        closeDate = Stamp(occupancy.CloseDate ?? DateTime.MinValue),
                        rateSchedule = installation.RateSchedule,
                    })),
                }, Store.Json);
            });

            // AddressService.ValidateAddress: the premises at the address typed (VerifyAddressMicroRequest), as
            // ServiceAddressResponse. The street must begin as typed, and the city or ZIP code match.
            app.MapPost(Micro + "/address/service/list", (AddressQuery query) =>
            {
                var found = Store.Premises.Where(p => Matches(p.ServiceAddress, query)).ToList();
                return Results.Json(new
                {
                    serviceAddresses = found.Select(p => new
                    {
                        address1 = p.ServiceAddress.Line1,
                        address2 = p.ServiceAddress.Line2,
                        city = p.ServiceAddress.City,
                        postalCode = p.ServiceAddress.PostalCode,
                        premiseId = p.PremiseId.ToString(),
                        deviceLocationId = p.DeviceLocationId.ToString(),
                    }),
                    errorCode = found.Count == 0 ? "404" : null,
                }, Store.Json);
            });

            // CustomerService.GetInvalidServiceDatesAsync: the days in the range no crew can reconnect service
            // (weekends and the utility's holidays).
            app.MapGet(Micro + "/customer/invalid-movein-dates", (HttpRequest request, DateTime dateFrom, DateTime dateTo) =>
            {
                if (Auth.Customer(request) == null) return Auth.NotSignedIn();
                var days = new List<string>();
                for (var day = dateFrom.Date; day <= dateTo.Date; day = day.AddDays(1))
                    if (!IsWorkday(day)) days.Add(Stamp(day));
                return Results.Json(new { invalidMoveinDates = days }, Store.Json);
            });

            // CustomerService.GetPersonaldentiferTypesAsync: the types of identifier the customer has on file.
            app.MapGet(Micro + "/customer/bp-id-types", (HttpRequest request, string tenantBpId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                return Results.Json(new
                {
                    identifiers = Store.PersonalIdentifiers.Where(i => i.BpId == customer.BpId).Select(i => new
                    {
                        identifierType = i.IdentifierType,
                        bpId = i.BpId,
                        idEntryDate = i.IdEntryDate,
                    }),
                }, Store.Json);
            });

            // CustomerService.ValidatePersonalIdentifierAsync: does the answer match the identifier on file?
            app.MapPost(Micro + "/customer/bp-id-type/validate", (HttpRequest request, IdentifierRequest body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var match = Store.PersonalIdentifiers.Any(i => i.BpId == customer.BpId && i.IdentifierType == body?.IdentifierType
                    && Normalized(i.IdentifierType, i.IdentifierNo) == Normalized(body.IdentifierType, body.IdentifierNo));
                return Results.Json(new { piiMatch = match }, Store.Json);
            });

            // CustomerService.CreatePersonalIdentifierAsync: puts a new identifier on file, in the format its type needs.
            app.MapPost(Micro + "/customer/bp-id-type", (HttpRequest request, IdentifierRequest body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var problem = FormatProblem(body?.IdentifierType, body?.IdentifierNo);
                if (problem != null) return Auth.Error(400, problem);
                var identifier = new PersonalIdentifier
                {
                    BpId = customer.BpId,
                    IdentifierType = body.IdentifierType,
                    IdentifierNo = body.IdentifierNo.Trim(),
                    IdEntryDate = body.IdEntryDate ?? DateTime.Today.ToString("yyyy-MM-dd"),
                };
                Store.PersonalIdentifiers.RemoveAll(i => i.BpId == customer.BpId && i.IdentifierType == identifier.IdentifierType);
                Store.PersonalIdentifiers.Add(identifier);
                return Results.Json(new
                {
                    bpIdType = new
                    {
                        identifierType = Array.IndexOf(IdentifierTypes, identifier.IdentifierType),
                        bpId = identifier.BpId,
                        identifierNo = identifier.IdentifierNo,
                        idEntryDate = identifier.IdEntryDate,
                    },
                }, Store.Json);
            });

            // CustomerService.CleanMoveInAsync: starts service at the premise of the installations chosen, on a new
            // contract account of the signed-in customer (a pending start until the move-in date).
            app.MapPost(Micro + "/customer/movein", (HttpRequest request, MoveInRequest body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var ids = body?.Installations?.Select(i => i.InstallationId).ToList() ?? new List<long>();
                var premise = Store.Premises.FirstOrDefault(p => p.Installations.Any(i => ids.Contains(i.InstallationId)));
                if (premise == null) return Auth.Error(400, "Please choose the services to start.");
                var chosen = premise.Installations.Where(i => ids.Contains(i.InstallationId)).ToList();
                if (premise.IneligibleForMovein || chosen.Any(i => !i.MoveInEligibility || !string.IsNullOrEmpty(i.Fraud)))
                    return Auth.Error(400, "We're unable to start service at this address online. Please call Customer Service at 1-800-555-0100.");
                if (!DateTime.TryParseExact(body.MoveInDate, "M/dd/yyyy", Us, DateTimeStyles.None, out var date))
                    return Auth.Error(400, "Please choose a start date.");
                var (from, to) = MoveInWindow(premise);
                if (date < from || date > to)
                    return Auth.Error(400, $"Please choose a start date from {from:MM/dd/yyyy} to {to:MM/dd/yyyy}.");
                if (chosen.Any(i => !string.IsNullOrEmpty(i.DisconnectStatus)) && !IsWorkday(date))
                    return Auth.Error(400, "Service can't be reconnected on that day. Please choose another start date.");

                var number = (Store.Accounts.Select(a => a.ContractAccountId).Concat(Store.Premises.SelectMany(p => p.History.Select(h => h.ContractAccountId)))
                    .Max(long.Parse) + 1).ToString();
                var mailing = customer.MailingAddress;
                Store.Accounts.Add(new Account
                {
                    ContractAccountId = number,
                    NameOnBill = customer.OrganizationName ?? customer.CustomerName,
                    ServiceAddress = premise.ServiceAddress,
                    MailingAddress = mailing == null ? null : JsonSerializer.Deserialize<Address>(JsonSerializer.Serialize(mailing)),
                    StartDate = date.ToString("yyyy-MM-dd"),
                });
                customer.Accounts.Add(number);
                premise.History.Add(new Occupancy { ContractAccountId = number, OpenDate = date });
                Store.MoveIns.Add(new MoveIn
                {
                    BpId = customer.BpId,
                    ContractAccountId = number,
                    PremiseId = premise.PremiseId,
                    MoveInDate = date,
                    CustomerRole = body.CustomerRole,
                    MeterAccessNotes = body.MeterAccessNotes,
                    InstallationIds = chosen.Select(i => i.InstallationId).ToList(),
                    ProductEnrollments = (body.ProductEnrollments ?? new List<ProductEnrollment>()).ToDictionary(p => p.ProductType, p => p.EnrollmentBlocks),
                });
                var deposits = body.CustomerRole == "Tenant"
                    ? chosen.Where(i => i.SecDepositAmt > 0).ToDictionary(i => i.InstallationId.ToString(), i => i.SecDepositAmt.ToString("0.00", CultureInfo.InvariantCulture))
                    : new Dictionary<string, string>();
                return Results.Json(new { contractAccountId = number, depositsByContractId = deposits }, Store.Json);
            });

            // CustomerService.AddAuthorizedContactAsync: a person the customer lets act on the new account.
            app.MapPost(Micro + "/customer/authorized-contact", (HttpRequest request, JsonObject body) =>
            {
                var account = BillingApi.OwnAccount(request, body?["contractAccountId"]?.ToString(), out var refused);
                if (account == null) return refused;
                var contact = body["authorizedContact"];
                if (string.IsNullOrWhiteSpace(contact?["firstName"]?.ToString()) || string.IsNullOrWhiteSpace(contact?["lastName"]?.ToString()))
                    return Results.Json(new { errorMessage = "Please enter the contact's first and last name." }, Store.Json);
                Store.AuthorizedContacts.Add(body.DeepClone().AsObject());
                return Results.Json(new { errorMessage = (string)null }, Store.Json);
            });

            // CustomerService.CancelMoveInAsync: cancels a pending start; the account is dropped from the customer's.
            app.MapPost(Micro + "/customer/cancelmovein", (HttpRequest request, ContractRequest body) =>
            {
                var account = BillingApi.OwnAccount(request, body?.ContractId, out var refused);
                if (account == null) return refused;
                if (!(Day(account.StartDate) > DateTime.Today))
                    return Results.Json(new { success = false, statusMessage = "Service has already started at this address, so the request can't be cancelled." }, Store.Json);
                Auth.Customer(request).Accounts.Remove(account.ContractAccountId);
                account.Status = "Cancelled";
                Store.PremiseOf(account.ContractAccountId)?.History.RemoveAll(h => h.ContractAccountId == account.ContractAccountId);
                return Results.Json(new { success = true, statusMessage = "Your start service request has been cancelled." }, Store.Json);
            });

            // CustomerService.ChangeMoveInAsync: moves a pending start to another day within the window.
            app.MapPost(Micro + "/customer/change-movein-date/{acct}", (HttpRequest request, string acct, ChangeRequest body) =>
            {
                var account = BillingApi.OwnAccount(request, acct, out var refused);
                if (account == null) return refused;
                if (!(Day(account.StartDate) > DateTime.Today))
                    return Results.Json(new { success = false, statusMessage = "Service has already started at this address." }, Store.Json);
                var date = (body?.NewMoveInDate ?? DateTime.MinValue).Date;
                var premise = Store.PremiseOf(acct);
                if (date <= DateTime.Today || date > DateTime.Today.AddDays(DaysAhead))
                    return Results.Json(new { success = false, statusMessage = $"Please choose a date within the next {DaysAhead} days." }, Store.Json);
                if (premise.Installations.Any(i => !string.IsNullOrEmpty(i.DisconnectStatus)) && !IsWorkday(date))
                    return Results.Json(new { success = false, statusMessage = "Service can't be reconnected on that day." }, Store.Json);
                account.StartDate = date.ToString("yyyy-MM-dd");
                premise.History.Single(h => h.ContractAccountId == acct).OpenDate = date;
                return Results.Json(new { success = true, statusMessage = "Your start date has been changed." }, Store.Json);
            });

            // CustomerService.MoveOutStopServiceAsync: stops service on the account at the date; the final bill follows.
            app.MapPost(Micro + "/customer/moveout-stop-service", (HttpRequest request, MoveOutRequest body) =>
            {
                var account = BillingApi.OwnAccount(request, body?.ContractAccountId.ToString(), out var refused);
                if (account == null) return refused;
                if (Day(account.StopDate) != null || Day(account.StartDate) > DateTime.Today)
                    return Auth.Error(400, "Service at this address can't be stopped online. Please call Customer Service at 1-800-555-0100.");
                if (!DateTimeOffset.TryParse(body.MoveOutDate, Us, DateTimeStyles.None, out var when))
                    return Auth.Error(400, "Please choose a stop date.");
                var date = when.Date;
                if (date < DateTime.Today || date > DateTime.Today.AddDays(DaysAhead))
                    return Auth.Error(400, $"Please choose a stop date within the next {DaysAhead} days.");
                account.StopDate = date.ToString("yyyy-MM-dd");
                var occupancy = Store.PremiseOf(account.ContractAccountId)?.History.LastOrDefault(h => h.ContractAccountId == account.ContractAccountId);
                if (occupancy != null) occupancy.CloseDate = date;
                Store.MoveOuts.Add(new MoveOut
                {
                    ContractAccountId = account.ContractAccountId,
                    MoveOutDate = date,
                    StopReason = body.StopReason,
                    LetterOfCredit = body.LetterOfCredit == "X",
                    InstallationIds = body.InstallationIds ?? new List<long>(),
                });
                var finalBill = date.AddDays(3);
                return Results.Json(new
                {
                    finalBillDate = finalBill.ToString("yyyy-MM-dd"),
                    finalBillDueDate = finalBill.AddDays(21).ToString("yyyy-MM-dd"),
                    warmHomeFund = 0.0,
                    status = new Dictionary<string, string>(),
                }, Store.Json);
            });

            // ApplicationDraftsHandler: saved start-service applications of the signed-in customer, one per premise.
            app.MapPost(Micro + "/forms/startservice/draft-application/mobile", (HttpRequest request, JsonObject body) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var premiseId = PremiseIdOf(body);
                if (premiseId == 0) return Auth.Error(400, "Please choose the address to start service at.");
                var draft = Store.Drafts.FirstOrDefault(d => d.BpId == customer.BpId && d.PremiseId == premiseId);
                if (draft == null)
                {
                    draft = new Draft { BpId = customer.BpId, PremiseId = premiseId, ApplicationId = System.Guid.NewGuid().ToString("N") };
                    Store.Drafts.Add(draft);
                }
                draft.Application = body;
                draft.LastUpdated = DateTime.Now;
                return Results.Json(new { isSaveSuccessful = true, applicationId = draft.ApplicationId, premiseId = premiseId.ToString() }, Store.Json);
            });

            app.MapGet(Micro + "/forms/startservice/list", (HttpRequest request) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                return Results.Json(new
                {
                    savedApplications = Store.Drafts.Where(d => d.BpId == customer.BpId).OrderByDescending(d => d.LastUpdated).Select(d =>
                    {
                        var address = Store.Premise(d.PremiseId)?.ServiceAddress ?? new Address();
                        return new
                        {
                            applicationId = d.ApplicationId,
                            premiseId = d.PremiseId,
                            lastUpdated = d.LastUpdated.ToString("yyyy-MM-ddTHH:mm:ss"),
                            address = new
                            {
                                address = address.Line1,
                                address2 = address.Line2,
                                city = address.City,
                                postalCode = address.PostalCode,
                                premiseId = d.PremiseId.ToString(),
                                deviceLocationId = Store.Premise(d.PremiseId)?.DeviceLocationId.ToString(),
                            },
                        };
                    }),
                }, Store.Json);
            });

            // The saved application as the app posted it, with its contacts always a list and the leased-services
            // screen data as text (ApplicationDraftDetailsResponse reads it as a string).
            app.MapGet(Micro + "/forms/startservice/detail/mobile", (HttpRequest request, long premiseId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var draft = Store.Drafts.FirstOrDefault(d => d.BpId == customer.BpId && d.PremiseId == premiseId);
                if (draft == null) return Auth.Error(404, "We couldn't find that application.");
                var details = draft.Application.DeepClone().AsObject();
                var contacts = details["AddedContactCustomerList"] as JsonArray;
                details.Remove("AddedContactCustomerList");
                details["addedContactCustomerList"] = contacts?.DeepClone() ?? new JsonArray();
                var leased = details["LeasedServicesScreenData"];
                details.Remove("LeasedServicesScreenData");
                details["leasedServicesScreenData"] = leased?.ToJsonString();
                details["ApplicationId"] = draft.ApplicationId;
                details["PremiseId"] = draft.PremiseId;
                details["LastUpdated"] = draft.LastUpdated.ToString("yyyy-MM-ddTHH:mm:ss");
                return Results.Json(details, Store.Json);
            });

            app.MapDelete(Micro + "/forms/startservice/application", (HttpRequest request, long premiseId) =>
            {
                var customer = Auth.Customer(request);
                if (customer == null) return Auth.NotSignedIn();
                var removed = Store.Drafts.RemoveAll(d => d.BpId == customer.BpId && d.PremiseId == premiseId);
                return Results.Json(new { isDeleted = removed > 0 }, Store.Json);
            });

            // The website's sign-on (OpenSavedApplicationWebPage posts jwtToken, ContractAccountId, relativePath,
            // premiseId): a valid token goes on to the page asked for.
            app.MapPost("/api/DalsalinAuthentication/jwtAuthRedirect", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var signedIn = new DefaultHttpContext().Request;
                signedIn.Headers.Authorization = form["jwtToken"].ToString();
                var customer = Auth.Customer(signedIn);
                var path = form["relativePath"].ToString();
                if (customer == null || !path.StartsWith("/")) return Page(HttpStatusCode.Unauthorized, "Sign in", "Please sign in to continue.");
                return Results.Redirect(path);
            });

            // The website's pages the sign-on leads to.
            app.MapGet("/start-stop-move/startservice", () => Page(HttpStatusCode.OK, "Start service", "Start service at a new address."));
            app.MapGet("/api/CustomerService/GetDraftApplicationDetails", (long premiseId) =>
            {
                var draft = Store.Drafts.FirstOrDefault(d => d.PremiseId == premiseId);
                var address = Store.Premise(premiseId)?.ServiceAddress;
                return draft == null
                    ? Page(HttpStatusCode.NotFound, "Start service", "We couldn't find that application.")
                    : Page(HttpStatusCode.OK, "Start service", $"Your application for {address?.Line1} {address?.City} is ready to continue.");
            });
        }

        /// <summary>The premise and installations as the app's PremiseInstallation, with the occupant filled in.</summary>
        private static object Installations(Premise premise)
        {
            var current = premise.Current;
            var occupant = current == null ? null : Store.Customers.FirstOrDefault(c => c.Accounts.Contains(current.ContractAccountId));
            var (from, to) = MoveInWindow(premise);
            return new
            {
                premiseId = premise.PremiseId,
                reconnectFee = premise.ReconnectFee,
                premiseType = premise.PremiseType,
                stormModeAct = premise.StormModeAct,
                ineligibleForMovein = premise.IneligibleForMovein,
                serviceAddress = premise.ServiceAddress,
                installations = premise.Installations.Select(i => new
                {
                    installationId = i.InstallationId,
                    moveInEligibility = i.MoveInEligibility,
                    divisionId = i.DivisionId,
                    premiseId = premise.PremiseId,
                    installationGuid = Guid(i.InstallationId),
                    businessPartnerId = occupant == null ? 0 : long.Parse(occupant.BpId),
                    currentOwner = occupant?.OrganizationName ?? occupant?.CustomerName,
                    ownerContractAccountId = current == null ? 0 : long.Parse(current.ContractAccountId),
                    moveInDateFrom = Stamp(from),
                    moveInDateTo = Stamp(to),
                    futureMoveInDate = Stamp(current != null && current.OpenDate > DateTime.Today ? current.OpenDate : DateTime.MinValue),
                    fraud = i.Fraud,
                    streetLight = i.StreetLight,
                    lease = i.Lease,
                    leaseAmount = i.LeaseAmount,
                    leaseType = i.LeaseType,
                    processVariant = i.ProcessVariant,
                    lastBillEndDate = premise.History.LastOrDefault(h => h.CloseDate < DateTime.Today)?.CloseDate?.ToString("yyyy-MM-dd"),
                    disconnectStatus = i.DisconnectStatus,
                    disconnectSource = i.DisconnectSource,
                    disconnectBusinessDays = i.DisconnectBusinessDays,
                    availableSolarBlocks = i.AvailableSolarBlocks,
                    meterNumbers = i.MeterNumbers,
                    isGreenPowerEligible = i.IsGreenPowerEligible,
                    isSolarChoiceEligible = i.IsSolarChoiceEligible,
                    isCarbonBalanceEligible = i.IsCarbonBalanceEligible,
                }),
            };
        }

        /// <summary>The days service can start at the premise: a few days back, unless someone had it then, up to a month ahead.</summary>
        private static (DateTime from, DateTime to) MoveInWindow(Premise premise)
        {
            var from = DateTime.Today.AddDays(-DaysBack);
            var lastClose = premise.History.Where(h => h.CloseDate != null).Select(h => h.CloseDate.Value).DefaultIfEmpty(DateTime.MinValue).Max();
            if (lastClose >= from) from = lastClose.AddDays(1);
            return (from, DateTime.Today.AddDays(DaysAhead));
        }

        private static bool IsWorkday(DateTime day) =>
            day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && !Store.Holidays.Contains(day.ToString("MM-dd"));

        /// <summary>The signed-in customer's account with this number, or null and the answer refusing it.</summary>
        private static bool Matches(Address address, AddressQuery query)
        {
            string Plain(string text) => string.Join(" ", (text ?? "").Replace(",", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToUpperInvariant();
            var street = Plain(query?.Address1);
            if (street.Length == 0 || !Plain(address.Line1).StartsWith(street)) return false;
            if (!string.IsNullOrWhiteSpace(query.Address2) && Plain(address.Line2) != Plain(query.Address2)) return false;
            return Plain(address.City) == Plain(query.City) || Plain(address.PostalCode) == Plain(query.PostalCode);
        }

        private static readonly string[] IdentifierTypes = { "ZDOB", "ZDRLNO", "ZFRAUD", "ZLAST4", "ZMILID", "ZPASWD", "ZTAXID", "ZUBI" };

        /// <summary>Why an identifier can't be put on file, or null.</summary>
        private static string FormatProblem(string type, string number)
        {
            number = number?.Trim() ?? "";
            switch (type)
            {
                case "ZLAST4":
                    return number.Length == 4 && number.All(char.IsDigit) ? null : "Please enter the last four digits of your Social Security number.";
                case "ZDOB":
                    return DateTime.TryParseExact(number, "MM/dd/yyyy", Us, DateTimeStyles.None, out var born) && born < DateTime.Today.AddYears(-18)
                        ? null : "Please enter your date of birth as MM/DD/YYYY.";
                case "ZDRLNO":
                case "ZMILID":
                case "ZPASWD":
                    return number.Length >= 5 && number.All(char.IsLetterOrDigit) ? null : "Please check the number you entered.";
                default:
                    return "This kind of identifier can't be added online.";
            }
        }

        private static string Normalized(string type, string number)
        {
            number = number?.Trim().ToUpperInvariant() ?? "";
            return type == "ZDOB" && DateTime.TryParse(number, Us, DateTimeStyles.None, out var day) ? day.ToString("yyyyMMdd") : number;
        }

        private static long PremiseIdOf(JsonObject application)
        {
            long.TryParse(application?["PremiseDetails"]?["PremiseId"]?.ToString(), out var id);
            if (id == 0) long.TryParse(application?["ServiceAddress"]?["PremiseId"]?.ToString(), out id);
            return id;
        }

        private static DateTime? Day(string yyyyMMdd) =>
            DateTime.TryParseExact(yyyyMMdd, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : (DateTime?)null;

        private static string Stamp(DateTime day) => day.ToString("yyyy-MM-ddTHH:mm:ss");

        private static string Guid(long installationId) => $"00000000-0000-0000-0000-{installationId:D12}";

        private static IResult Page(HttpStatusCode status, string title, string text) =>
            WebsiteApi.Page((int)status, title, $"<p>{WebsiteApi.Html(text)}</p>");

        public class AddressQuery
        {
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string PostalCode { get; set; }
        }

        public class IdentifierRequest
        {
            public string BpId { get; set; }
            public string IdentifierType { get; set; }
            public string IdentifierNo { get; set; }
            public string IdEntryDate { get; set; }
        }

        public class MoveInRequest
        {
            public List<InstallationRef> Installations { get; set; }
            public string MoveInDate { get; set; }
            public string CustomerRole { get; set; }
            public string MeterAccessNotes { get; set; }
            public List<ProductEnrollment> ProductEnrollments { get; set; }
        }

        public class InstallationRef
        {
            public long InstallationId { get; set; }
        }

        public class ProductEnrollment
        {
            public string ProductType { get; set; }
            public string EnrollmentBlocks { get; set; }
        }

        public class ContractRequest
        {
            public string ContractId { get; set; }
        }

        public class ChangeRequest
        {
            public DateTime? NewMoveInDate { get; set; }
        }

        public class MoveOutRequest
        {
            public long ContractAccountId { get; set; }
            public string MoveOutDate { get; set; }
            public string LetterOfCredit { get; set; }
            public List<long> InstallationIds { get; set; }
            public string StopReason { get; set; }
        }
    }
}
