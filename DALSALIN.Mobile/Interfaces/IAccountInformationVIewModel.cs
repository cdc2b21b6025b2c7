using System.Threading.Tasks;
using DALSALIN.Mobile.Enums;

namespace DALSALIN.Mobile.Interfaces
{
    /// <summary>
    /// Profile page logic. Email and phone numbers each follow the same steps: validate, edit,
    /// update, cancel.
    /// </summary>
    public interface IAccountInformationVIewModel
    {
        /// <summary>
        /// view will call this method on navigation appearing foc changing the view
        /// </summary>
        Task OnLoadInitializerAsync(bool useCache = true);

        /// <summary>
        /// To get the profile from api and Bind the data.
        /// </summary>
        Task GetProfileAsync(bool useCache = true);

        void AddValidationRulesToEmail();
        void OnEmailEditing();
        bool IsEmailFieldValid();
        void UpdateStatusOfUpdateEmailButton();
        Task OnUpdateEmailClickedAsync();
        void OnEmailUpdateCancelButtonClicked();
        /// <summary>
        /// Maps a phone's location code to a PhoneType value.
        /// </summary>
        PhoneType GetPhoneTypeEnumFromLocationCode(string locationCode);
        void BindPhoneNumbers();
        void EditingPhoneNumbersSetup();
        void OnLandLinePhoneNumberEditing();
        void OnCellPhoneNumberEditing();
        void OnWorkPhoneNumberEditing();
        bool IsPhoneNumberFieldsValid();
        bool IsAnyPhoneNumberChanged();
        bool IsPhoneNumberFieldNeedTobeUpdated();
        void UpdateStatusOfUpdatePhoneButton();
        /// <summary>
        /// IsPhoneNumberFieldsValid and IsAnyPhoneNumberChanged are the checks behind the update
        /// button's state.
        /// </summary>
        Task OnUpdatePhoneNumbersClickedAsync();
        void OnPhoneNumbersUpdateCancelButtonClicked();
    }
}
