using DALSALIN.Mobile.Validations;

namespace DALSALIN.Mobile.Interfaces.ViewModels
{
    public interface IReportOutageViewModel
    {
        ValidatableObject<string> Line1 { get; set; }
        /// <summary>
        /// AddValidationRulesToApt sets the rules for this second address line.
        /// </summary>
        ValidatableObject<string> Line2 { get; set; }
        ValidatableObject<string> City { get; set; }
        ValidatableObject<string> ZipCode { get; set; }
        bool IsSuccess { get; set; }

        void AddValidationRulesToStreet();
        void AddValidationRulesToApt();
        void AddValidationRulesToCity();
        void AddValidationRulesToZipCode();
    }
}
