/*
 * Cancels, creates, checks eligibility for and lists payment arrangements through microservice
 * endpoints. Create and eligibility translate between app models and wire DTOs. Outgoing due dates
 * are sent as yyyy-MM-dd, and incoming dates are stored as en-US MM/dd/yyyy strings with amounts
 * converted to double. Mapping failures in those two methods are logged through App.Telemetry and
 * swallowed, so callers get a partly filled or empty model instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Extensions;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO.Request;
using DALSALIN.Mobile.Services.DTO.Response;

namespace DALSALIN.Mobile.Services
{
    public class InstallmentService : IInstallmentService
    {
        private readonly IRequestProvider requestProvider;

        public InstallmentService(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider;
        }

        public async Task<PACancellationResponse> CancelPaymentArrangement(string contractAccountId, long paymentArrangementId)
        {
            string uri = new UriBuilder(string.Format(GlobalSetting.Instance.PaymentArragement_CancelEndpoint, contractAccountId, paymentArrangementId)).ToString();
            // The cancellation is a POST with no request body; both identifiers travel in the URI.
            return await requestProvider.PostAsync<PACancellationResponse>(uri);
        }

        public async Task<PaymentArrangement> CreatePaymentArrangement(string contractAccountId, PaymentArrangement paymentArrangement, string paymentFrequency, int numberOfInstallments, bool useCache = true)
        {
            // This model starts empty and is returned in every case: success, reason-only,
            // neither, or a mapping failure.
            var paymentArrangementMappedToModel = new PaymentArrangement();

            var microserviceApiRequest = new CreatePaymentArrangementRequest();
            // Channel and arrangement type are fixed. "05" is the same plan-type code that
            // GetEligibility sends for InstallmentPlanType.V000.
            microserviceApiRequest.Channel = "Mob";
            microserviceApiRequest.ArrangementType = "05";
            microserviceApiRequest.TestRun = string.Empty;
            microserviceApiRequest.Frequency = paymentFrequency;
            microserviceApiRequest.NoOfPaymentsPermitted = numberOfInstallments;
            microserviceApiRequest.Installments = new List<InstallmentRequest>();

            // Zero-amount installments are dropped, so amounts of 50, 0 and 50 send two
            // installments. NoOfPaymentsPermitted still comes from numberOfInstallments, not from
            // the filtered count.
            foreach (var item in paymentArrangement.ArrangementDetails.Installments.Where(x => x.AmountDue != 0))
            {
                microserviceApiRequest.Installments.Add(new InstallmentRequest
                {
                    Payment = item.AmountDue,
                    DueDate = item.DueDate.ConvertToDateTimeWithCulture(null, "en-US").ConvertToStringWithCulture("yyyy-MM-dd", "en-US")
                });
            }

            var uri = new UriBuilder(string.Format(GlobalSetting.Instance.CreatePaymentArrangement_MicroAPI, contractAccountId)).ToString();
            // If this response is null, the first member access below throws. That exception is
            // caught and logged, and the empty model is returned.
            var paymentArrangementmicroResponse = await requestProvider.PostAsync<PaymentArrangementResponse>(uri, microserviceApiRequest);

            try
            {
                // A non-empty installments list is the success case. The id and installments are
                // rebuilt, and Reason and ReasonCode are copied as well.
                if (paymentArrangementmicroResponse.installments != null
                    && paymentArrangementmicroResponse.installments.Count > 0)
                {
                    paymentArrangementMappedToModel.PaymentArrangementId = paymentArrangementmicroResponse.PaymentArrangementId;
                    var arrangmentDetais = new ArrangementDetails();
                    var installments = new List<Installment>();
                    paymentArrangementmicroResponse.installments.ForEach(q =>
                    {
                        installments.Add(new Installment()
                        {
                            AmountDue = Convert.ToDouble(q.payment),
                            DueDate = q.dueDate.ToString("MM/dd/yyyy", new CultureInfo("en-US"))
                        });
                    });
                    arrangmentDetais.Installments = installments;
                    paymentArrangementMappedToModel.ArrangementDetails = arrangmentDetais;

                    paymentArrangementMappedToModel.Reason = paymentArrangementmicroResponse.Reason;
                    paymentArrangementMappedToModel.ReasonCode = paymentArrangementmicroResponse.ReasonCode;
                }
                else 
                {
                    // Without installments, reasons are copied only when at least one of them is
                    // non-empty. Otherwise the caller gets the untouched empty model.
                    if (!string.IsNullOrEmpty(paymentArrangementmicroResponse.Reason)
                        || !string.IsNullOrEmpty(paymentArrangementmicroResponse.ReasonCode))
                    {
                        paymentArrangementMappedToModel.Reason = paymentArrangementmicroResponse.Reason;
                        paymentArrangementMappedToModel.ReasonCode = paymentArrangementmicroResponse.ReasonCode;
                        paymentArrangementMappedToModel.ArrangementDetails = null;//in this successfull scenario (but invalid Reason codes).
                    }
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error("PaymentArrangement Creation object mapping failed with details", ex, this.GetType(), "CreatePaymentArrangement");
            }
            return paymentArrangementMappedToModel; 
        }

        public async Task<InstallmentEligibility> GetEligibility(string contractAccountId, InstallmentPlanType installmentPlanType, string frequency, int numberOfInstallments, bool useCache = true)
        {
            var installmentEligibility = new InstallmentEligibility();
            // The query string is added only for V000. Other plan types call the bare eligibility
            // endpoint, with frequency and numberOfInstallments ignored.
            var uri = string.Format(GlobalSetting.Instance.PaymentArrangement_EligibilityEndpoint, contractAccountId);

            if (installmentPlanType == InstallmentPlanType.V000)
            {
                uri = $"{uri}?installmentPlanType={"05"}&frequency={frequency}&numberOfInstallments={numberOfInstallments}";
            }

            var finalUri = new UriBuilder(uri).ToString();
            // A null response makes the first field copy throw. The exception is logged and a
            // blank InstallmentEligibility is returned.
            var response = await requestProvider.GetAsync<PAEligibilityResponse>(finalUri, useCache);
            try
            {
                installmentEligibility.Status = response.status;
                installmentEligibility.InstallmentPlanType = response.installmentPlanType;
                installmentEligibility.Frequency = response.frequency;
                installmentEligibility.Eligibility = response.eligibility;
                installmentEligibility.ReasonCode = response.reasonCode;
                installmentEligibility.Reason = response.reason;
                installmentEligibility.NumberOfInstallmentPermitted = response.numberOfInstallmentPermitted;

                // SerialId numbers installments from 1 in response order, so three installments
                // get 1, 2 and 3. The lambda increments the captured counter.
                int countIndex = 1;
                response.installments?.ForEach(q =>
                {
                    // Add needs installmentEligibility.Installments to be non-null. If it is null,
                    // the exception is caught below and the fields already copied are kept.
                    installmentEligibility.Installments.Add(
                        new Installment()
                        {
                            SerialId = countIndex++,
                            AmountDue = Convert.ToDouble(q.payment),
                            DueDate = q.dueDate.ToString("MM/dd/yyyy", new CultureInfo("en-US"))
                        });
                });
            }
            catch (Exception ex)
            {
                App.Telemetry.Error("PaymentArrangement Eligibility object mapping failed with details", ex, this.GetType(), "GetEligibility");
            }

            return installmentEligibility;
        }

        // Declared by IInstallmentService; nothing calls it and no installment history endpoint exists.
        public void GetHistory()
        {
        }

        public async Task<List<PaymentArrangement>> GetPaymentArrangement(string contactAccountId, bool useCache = true)
        {
            string uri = new UriBuilder(string.Format(GlobalSetting.Instance.PaymentArragment_ArrangementsEndpoint, contactAccountId)).ToString();
            // The response deserialises straight into the app model list, with no mapping step.
            return await requestProvider.GetAsync<List<PaymentArrangement>>(uri, useCache);
        }
    }
}
