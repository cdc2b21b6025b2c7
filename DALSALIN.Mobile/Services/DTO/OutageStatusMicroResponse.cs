/*
 * Wraps one outage status model under a status property.
 */
namespace DALSALIN.Mobile.Services.DTO
{
   
    public class OutageStatusMicroResponse
    {
        public OutageStatusMicroModel status { get; set; }
    }
}
