/*
 * Declares two premise checks. One yields a single failure type from active installations and a
 * storm-mode flag. The move-out check yields a list of failure types from an account, its
 * installations and its contract items.
 */
using System.Collections.Generic;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Models;

namespace DALSALIN.Mobile.Interfaces
{
    public interface IPremiseCheck
    {
        PremiseCheckFailureType PerformPremiseCheck(List<Installation> activeInstalltions, bool isDALSALINInStormMode);
        List<PremiseCheckFailureType> PerformMoveOutPremiseCheck(AccountInfo account, List<Installation> installations, List<DALSALIN.Mobile.Services.DTO.ContractItem> contractItems);
    }
}
