/*
 * Address suggestions nested three levels deep: hits holds an array named hit, and each entry
 * pairs an id with the address fields. Reading a suggestion means walking hits.hit[i].fields, and
 * any level may be null. The full_address field keeps its snake_case name.
 */
namespace DALSALIN.Mobile.Services
{
    public class ServiceAddressSuggestionResponse
    {
        public ServiceAddressSuggestions hits { get; set; }
    }

    public class ServiceAddressSuggestions
    {
        public ServiceAddressSuggestion[] hit { get; set; }
    }

    public class ServiceAddressSuggestion
    {
        public string id { get; set; }
        public CloudSearchAddress fields { get; set; }
    }

    public class CloudSearchAddress
    {
        public string house { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postal { get; set; }
        public string full_address { get; set; }
        public string unit { get; set; }
    }
}
