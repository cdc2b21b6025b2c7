/*
 * Display name that CustomerService.GetCustomerNameAsync builds from the profile.
 */
namespace DALSALIN.Mobile.Services
{
    public class CustomerNameResponse
    {
        public string FullName { get; set; }
    }
}
