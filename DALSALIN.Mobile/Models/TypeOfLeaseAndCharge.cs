/*
 * Bindable row holding a lease type, its charge text and terms acceptance. Each setter raises
 * PropertyChanged with the property's name.
 */
using DALSALIN.Mobile.Resx;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.Models
{
    public class TypeOfLeaseAndCharge : INotifyPropertyChanged
    {
        #region  Private Fields

        private string _typeOfLease;
        private string _charge;
        private bool _isTermsAndConditionsAccepted;

        #endregion Private Fields

        #region Public Properties

        public string TypeOfLease
        {
            get { return _typeOfLease; }
            set
            {
                _typeOfLease = value;
                NotifyPropertyChanged();
            }
        }

        public string Charge
        {
            get { return _charge; }
            set
            {
                _charge = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Unlike InstallationWrapper's property of the same name, this setter shows no dialog and
        /// only notifies.
        /// </summary>
        public bool IsTermsAndConditionsAccepted
        {
            get => _isTermsAndConditionsAccepted;
            set
            {
                _isTermsAndConditionsAccepted = value;
                NotifyPropertyChanged();
            }
        }

        #endregion Public Properties

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The property name comes from CallerMemberName, and nothing is raised when no handler is
        /// attached.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion INotifyPropertyChanged implementation

        #region Constructor
        public TypeOfLeaseAndCharge(string leaseType, string chargeOfLease, bool isTermsAndConditionsAccepted)
        {
            // A null lease type or charge leaves that field null. A new object has no subscribers
            // yet, so the notifications the constructor triggers reach no one.
            if (leaseType != null)
            {
                TypeOfLease = leaseType;
            }
            if(chargeOfLease != null)
            {
                Charge = chargeOfLease;
            }
            // Assigned unconditionally, so false is stored explicitly when it is passed.
            IsTermsAndConditionsAccepted = isTermsAndConditionsAccepted;
        }
        /// <summary>
        /// Leaves both strings null and acceptance false.
        /// </summary>
        public TypeOfLeaseAndCharge() { }
        #endregion Constructor
    }
}
