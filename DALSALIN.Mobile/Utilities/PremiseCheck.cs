/*
 * Decides whether a premise passes the checks for moving service out or in, based on contract
 * items, installations, the account's dunning status and session data. The move-out check collects
 * every failure that applies into a list. The other check returns only the first failure found in
 * a fixed priority order, or None. Thresholds, status codes and division ids come from
 * GlobalSetting, and the second check also reads StartServiceManager's premise details and the
 * business partner id held by the credentials service, so both must be populated before it is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Services;
using DALSALIN.Mobile.Services.DTO;

namespace DALSALIN.Mobile.Utilities
{
    public class PremiseCheck : IPremiseCheck
    {
        IAccountService accountService;

        public PremiseCheck(IAccountService accountService)
        {
            this.accountService = accountService;
        }

        /// <summary>
        /// Failures are added in a fixed order: premise ineligible, fraud, dunning level, then full
        /// disconnect. An empty list means every check passed, and empty installation or contract
        /// item lists add no failures.
        /// </summary>
        public List<PremiseCheckFailureType> PerformMoveOutPremiseCheck(AccountInfo account,
            List<Installation> installations, List<ContractItem> contractItems)
        {
            List<PremiseCheckFailureType> failures = new List<PremiseCheckFailureType>();
            // A contract item makes the premise ineligible when either end of its allowed move-out
            // date range is unset, that is, equal to DateTime.MinValue.
            bool hasPremiseEligibility = contractItems.Where(x =>
            (x.AllowMODteFrom == DateTime.MinValue
            || x.AllowMODteTo == DateTime.MinValue)).Any();
            bool hasFraudExists = installations.Where(x => !string.IsNullOrEmpty(x.Fraud)).Any();
            // The dunning status must match GlobalSetting.DunningDisconnectLevel exactly, using an
            // ordinal comparison.
            bool has35Dunning = string.Equals(account.DunningStatus, GlobalSetting.DunningDisconnectLevel);
            bool hasFullDisconnect = installations.Where(x => x.DisconnectStatus == GlobalSetting.FullyDisconnectedStatus).Any();
            if (hasPremiseEligibility)
                failures.Add(PremiseCheckFailureType.PremiseIneligible);
            if (hasFraudExists)
                failures.Add(PremiseCheckFailureType.FraudExists);
            if (has35Dunning)
                failures.Add(PremiseCheckFailureType.DunningLevel35);
            if (hasFullDisconnect)
                failures.Add(PremiseCheckFailureType.FullDisconnect);

            return failures;
        }


        /// <summary>
        /// Checks run in priority order and the first match wins. For example, an installation that
        /// is both ineligible and marked for fraud reports only PremiseIneligible.
        /// </summary>
        public PremiseCheckFailureType PerformPremiseCheck(List<Installation> activeInstallations, bool isDALSALINInStormMode)
        {
            if (activeInstallations.Any(p => p.MoveInEligibility == false) ||
                   StartServiceManager.Instance.PremiseDetails.IneligibleForMovein)
            {
                return PremiseCheckFailureType.PremiseIneligible;
            }
            else if (activeInstallations.Any(p => !String.IsNullOrEmpty(p.Fraud)))
            {
                return PremiseCheckFailureType.FraudExists;
            }
            else
            {
                // An installation counts as disconnected when its disconnect status is not empty.
                List<Installation> disconnectedInstallations = activeInstallations.Where(p => !String.IsNullOrEmpty(p.DisconnectStatus)).ToList();

                if (disconnectedInstallations != null && disconnectedInstallations.Count > 0)
                {
                    // In storm mode only the division of the disconnected installations matters.
                    // Electric and gas together give the dual-fuel result, either one alone gives
                    // its single-fuel result, and any other division gives None.
                    if (isDALSALINInStormMode)
                    {
                        bool hasElectric = disconnectedInstallations.Any(p => p.DivisionId == GlobalSetting.ElectricTypeInstallationDivisionId);
                        bool hasGas = disconnectedInstallations.Any(p => p.DivisionId == GlobalSetting.GasTypeInstallationDivisionId);
                        if (hasElectric && hasGas)
                        {
                            return PremiseCheckFailureType.StormMode_DualFuelDisconnect;
                        }
                        if (hasElectric)
                        {
                            return PremiseCheckFailureType.StormMode_ElectricDisconnect;
                        }
                        if (hasGas)
                        {
                            return PremiseCheckFailureType.StormMode_GasDisconnect;
                        }
                        return PremiseCheckFailureType.None;
                    }

                    bool hasGasDisconnect = disconnectedInstallations.Any(q => q.DivisionId == GlobalSetting.GasTypeInstallationDivisionId);
                    bool hasElectricDisconnect = disconnectedInstallations.Any(q => q.DivisionId == GlobalSetting.ElectricTypeInstallationDivisionId);
                    // Used only in the different-business-partner dunning case below. A disconnect
                    // of exactly GlobalSetting.DisconnBusinessDays counts as within the limit.
                    bool hasElectricDisconnectLessthanFiveBussDays = disconnectedInstallations.Any(q => q.DisconnectBusinessDays <= GlobalSetting.DisconnBusinessDays);

                    if (hasGasDisconnect && hasElectricDisconnect)
                    {
                        return PremiseCheckFailureType.DualFuelDisconnect;
                    }

                    // Checked after dual fuel but before the single-fuel results, so a gas
                    // disconnect at source reports DisconnectedAtSource rather than GasDisconnect.
                    if (disconnectedInstallations.Any(q => q.DisconnectSource == GlobalSetting.InstallationDisconnectedSource))
                    {
                        return PremiseCheckFailureType.DisconnectedAtSource;
                    }

                    if (hasGasDisconnect)
                    {
                        return PremiseCheckFailureType.GasDisconnect;
                    }

                    // Each condition is a separate Any over all disconnected installations, so the
                    // dunning variant and the business partner match can come from installations
                    // other than the electric one. A matching business partner id takes precedence
                    // over the different-partner case below.
                    if (hasElectricDisconnect
                        && (disconnectedInstallations.Any(p => p.ProcessVariant.Equals(GlobalSetting.DunningProcessVariant)))
                        && (disconnectedInstallations.Any(q => q.BusinessPartnerId.ToString() == App.Locator.CredentialsService.BPID)))
                    {
                        return PremiseCheckFailureType.ElectricDunnDisconnSameBP;
                    }

                    if (hasElectricDisconnect
                        && (disconnectedInstallations.Any(p => p.ProcessVariant.Equals(GlobalSetting.DunningProcessVariant)))
                        && (disconnectedInstallations.Any(q => q.BusinessPartnerId.ToString() != App.Locator.CredentialsService.BPID)))
                    {
                        // If the limit were 5, a disconnect of 3 business days would give the
                        // less-than result and one of 6 the more-than result.
                        if (hasElectricDisconnectLessthanFiveBussDays)
                            return PremiseCheckFailureType.ElectricDunnDisconnLessThanFiveBussDaysDiffBP;
                        else
                            return PremiseCheckFailureType.ElectricDunnDisconnMoreThanFiveBussDaysDiffBP;
                    }

                    // Reached when electric is disconnected and no disconnected installation has
                    // the dunning process variant.
                    if (hasElectricDisconnect)
                    {
                        return PremiseCheckFailureType.ElectricDisconnect;
                    }

                    return PremiseCheckFailureType.None;
                }

                return PremiseCheckFailureType.None;
            }
        }
    }
}
