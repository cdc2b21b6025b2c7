/*
 * Holds the four address entry fields with their validation rules and turns edits of the first
 * address line into address-suggestion lookups. Each editing method validates its own field.
 * OnAddress1EditingAsync also skips unchanged input and repeated queries, awaits IAddressService
 * for suggestions, and fills SuggestedAddresses and ServiceAddressSuggestionList side by side. The
 * AddValidationRulesTo methods attach rules to whichever field objects are current, so a caller
 * that replaces a field through its property must add the rules again.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Interfaces.ViewModels;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using DALSALIN.Mobile.Validations;

    public class ServiceAddressAutocomplete : ExtendedViewModelBase
    {
        /// <summary>
        /// Last Line1 value handled by OnAddress1EditingAsync; an edit whose trimmed text matches
        /// it triggers no lookup.
        /// </summary>
        public string lastAddress1Value = string.Empty;

        /// <summary>
        /// The search string.
        /// </summary>
        private string searchString = string.Empty;

        /// <summary>
        /// The address service.
        /// </summary>
        private IAddressService addressService;

        /// <summary>
        /// The address1.
        /// </summary>
        protected ValidatableObject<string> address1 = new ValidatableObject<string>();

        /// <summary>
        /// The address2.
        /// </summary>
        protected ValidatableObject<string> address2 = new ValidatableObject<string>();

        /// <summary>
        /// The city.
        /// </summary>
        protected ValidatableObject<string> city = new ValidatableObject<string>();

        /// <summary>
        /// The zipcode.
        /// </summary>
        protected ValidatableObject<string> zipcode = new ValidatableObject<string>();

        /// <summary>
        /// The is address suggestions showing.
        /// </summary>
        private bool isAddressSuggestionsShowing;

        /// <summary>
        /// Display strings for the suggestions: the trimmed full_address values, in the same order
        /// as SuggestedAddresses, so an index into one matches the other.
        /// </summary>
        private ObservableCollection<string> serviceAddressSuggestionList = new ObservableCollection<string>();

        public System.Collections.Generic.List<CloudSearchAddress> SuggestedAddresses = new System.Collections.Generic.List<CloudSearchAddress>();

        public ServiceAddressAutocomplete(
            IDalsalinNavigationService navigationService,
            GalaSoft.MvvmLight.Views.IDialogService dialogService,
            IAddressService addressService)
            : base(navigationService, dialogService)
        {
            this.addressService = addressService;
        }

        public void AddValidationRulesToStreet()
        {
            this.AddIsNullOrEmptyRule(this.address1, Constants.AddressRequiredMessage);
        }

        public void AddValidationRulesToApt()
        {
            // The apartment line gets the same required rule and message as the street line.
            this.AddIsNullOrEmptyRule(this.address2, Constants.AddressRequiredMessage);
        }

        public void AddValidationRulesToCity()
        {
            this.AddIsNullOrEmptyRule(this.city, Constants.CityRequiredMessage);
        }

        public void AddValidationRulesToZipCode()
        {
            this.AddIsNullOrEmptyRule(this.zipcode, Constants.ZipCodeRequiredMessage);

            // Digits only; the pattern also matches an empty string, which the required rule above
            // already rejects.
            this.zipcode.Validations.Add(new Mobile.Validations.Common.RegexPatternMatchRule<string>
            {
                ValidationMessage = Constants.ZipCodeInvalidMessage,
                RegexPatternTobeMatched = @"^[0-9]*$",
            });

            // Minimum and maximum length are both 5, so "12345" is meant to pass and "1234" or
            // "123456" to fail.
            this.zipcode.Validations.Add(new Mobile.Validations.Common.RangeValidationRule<string>
            {
                ValidationMessage = Constants.ZipCodeLengthErrorMessage,
                MaxLength = 5,
                MinimumLength = 5,
            });
        }

        private void AddIsNullOrEmptyRule(ValidatableObject<string> fieldToBeValidated, string validationMessage)
        {
            fieldToBeValidated.Validations.Add(new Mobile.Validations.Common.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = validationMessage,
            });
        }

        /// <summary>
        /// OnAddress1Editing.
        /// </summary>
        /// <returns>the string.</returns>
        public virtual async Task OnAddress1EditingAsync()
        {
            // Validation runs on every call, before any of the early returns below.
            this.address1.Validate();

            ////To prevent calls from being made on focus
            if (Line1.Value?.Trim() == this.lastAddress1Value?.Trim())
            {
                // Equal trimmed text, such as a focus change with no typing, ends here without a
                // lookup.
                this.lastAddress1Value = Line1.Value;
                return;
            }

            this.lastAddress1Value = Line1.Value;

            System.Collections.Generic.List<CloudSearchAddress> cloudSearchServiceAddress = new System.Collections.Generic.List<CloudSearchAddress>();

            // Lookups need at least two characters after trimming; shorter or null input leaves
            // the result list empty, which hides the suggestions below.
            if (Line1.Value?.Trim().Length > 1)
            {
                var searchValue = this.addressService.GetCloudSearchQuery(Line1.Value);

                // The same built query as last time is not sent again.
                if (this.searchString == searchValue)
                {
                    return;
                }
                else
                {
                    this.searchString = searchValue;
                    cloudSearchServiceAddress = await this.addressService.GetAddressSuggestionList(this.searchString);
                    // searchString may be overwritten by a newer call during the await; this older
                    // result is then discarded so it can't replace newer suggestions.
                    if (this.searchString != searchValue)
                    {
                        return;
                    }
                }
            }

            // A non-empty result replaces both lists and shows them; an empty one clears
            // SuggestedAddresses and hides the suggestions; a null result leaves everything as it
            // was.
            if (cloudSearchServiceAddress?.Count > 0)
            {
                this.SuggestedAddresses.Clear();
                this.serviceAddressSuggestionList.Clear();
                foreach (var result in cloudSearchServiceAddress)
                {
                    this.SuggestedAddresses.Add(result);
                    this.serviceAddressSuggestionList.Add(result.full_address.Trim());
                }

                this.IsAddressSuggestionsShowing = true;
            }
            else if (cloudSearchServiceAddress != null)
            {
                this.SuggestedAddresses.Clear();
                this.IsAddressSuggestionsShowing = false;
            }
        }

        /// <summary>
        /// Raises when the user changes apt.
        /// </summary>
        public void OnAddress2Editing()
        {
            this.address2.Validate();
        }

        /// <summary>
        /// Raises when the user changes city.
        /// </summary>
        public void CityEditing()
        {
            this.city.Validate();
        }

        /// <summary>
        /// Raises when the user changes zipcode.
        /// </summary>
        public void ZipCodeEditing()
        {
            this.zipcode.Validate();
        }

        /// <summary>
        /// Gets or sets the address1.
        /// </summary>
        public ValidatableObject<string> Line1
        {
            // Replacing Line1 and the other field properties swaps the protected field objects
            // that validation and lookups read.
            get => this.address1;
            set => this.Set(ref this.address1, value);
        }

        /// <summary>
        /// Gets or sets the address2.
        /// </summary>
        public ValidatableObject<string> Line2
        {
            get => this.address2;
            set => this.Set(ref this.address2, value);
        }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        public ValidatableObject<string> City
        {
            get => this.city;
            set => this.Set(ref this.city, value);
        }

        /// <summary>
        /// Gets or sets the zipcode.
        /// </summary>
        public ValidatableObject<string> ZipCode
        {
            get => this.zipcode;
            set => this.Set(ref this.zipcode, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is address suggestions showing.
        /// </summary>
        public bool IsAddressSuggestionsShowing
        {
            get => this.isAddressSuggestionsShowing;
            set => this.Set(ref this.isAddressSuggestionsShowing, value);
        }

        public ObservableCollection<string> ServiceAddressSuggestionList
        {
            get
            {
                return this.serviceAddressSuggestionList;
            }

            set
            {
                this.serviceAddressSuggestionList = value;
            }
        }
    }
}
