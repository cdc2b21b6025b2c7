/*
 * Body of CustomerService.ChangeMoveInAsync, carrying the new date.
 */
using System;

namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class ChangeMoveInRequest
    {
        public DateTime newMoveInDate { get; set; }
    }
}
