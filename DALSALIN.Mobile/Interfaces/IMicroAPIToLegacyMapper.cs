/*
 * Declares conversions from microservice response models to legacy models: device locations to
 * usage points, security questions, an address to a string, bill pay, statements, payments,
 * accounts and account detail.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Models.Account;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IMicroAPIToLegacyMapper
    {
        List<LegacyUsagePoint> MapDeviceLocationsToUsagePoints(List<DeviceLocation> deviceLocations);

        SecurityQuestionsLegacyResponse MapSecurityQuestionsToLegacySecurityQuestion(SecurityQuestionsResponse securityQuestions);

        string TranslateMicroAPIsAddressToLegacyAddress(AddressInfo addressInfo);

        /// <summary>
        /// Maps a service type string to an int meter type code.
        /// </summary>
        int MapMeterType(string serviceType);
        BillPay MapBillPayResponseToBillPay(string accountNumber, BillPayMicro resposne);

        List<Statement> MapStatementMSToStatement(List<StatementMS> lstStatementHistory);

        List<Payment> MapPaymentMSToPayment(List<PaymentMS> lstPaymentHistory);

        AccountsResponse MapAccountMicroResponseToMapAccountResponse(AccountMicroResponse accountMicroResponses);

        AccountInfo MapAccountDetailMicroToMapAccountDetailLegacy(AccountInfoMicro accountInfoMicro);
    }
}
