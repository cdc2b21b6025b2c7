/*
 * Plain address record with snake_case names. AccountBase reads line_2 as the unit number, and
 * DeviceLocation uses it for service addresses.
 */
namespace DALSALIN.Mobile.Models
{
    public class AddressInfo
    {
        public string line_1 { get; set; }
        public string line_2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string postal_code { get; set; }
        public string care_of { get; set; }
    }
}
