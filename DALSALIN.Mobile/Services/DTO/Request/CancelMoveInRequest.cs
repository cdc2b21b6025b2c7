/*
 * Body of CustomerService.CancelMoveInAsync, holding one contract id.
 */
namespace DALSALIN.Mobile.Services.DTO.Request
{
    public class CancelMoveInRequest
    {
        public string contractId { get; set; }
    }
}
