using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DALSALIN.Mobile.Validations
{
    /// <summary>
    /// Bindable Object extension
    /// </summary>
    public class ExtendedBindableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets property
        /// </summary>
        /// <typeparam name="T">Type of Setter's source property</typeparam>
        /// <param name="backingStore">Property field variable from which you are setting</param>
        /// <param name="value">Value to be assigned into backingstore</param>
        /// <param name="propertyName">property name</param>
        /// <param name="onChanged">When property is referencefield and if nested property needs to be set</param>
        /// <returns>false, no assignment occurs</returns>
        protected bool SetProperty<T>(
            ref T backingStore,
            T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// On Property Changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
