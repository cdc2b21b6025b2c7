/*
 * Holds one image picker entry: its display text, an image string, an account number and an
 * integer resource id. Every setter raises PropertyChanged with its own property name, so views
 * bound to an entry refresh when any field is assigned.
 */
using DALSALIN.Mobile;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace DALSALIN.Mobile.Controls
{
    public class CustomImagePickerItem : INotifyPropertyChanged
    {
        private string text, image, accountNumber;
        private int resId;
        public string Text
        {
            get => text;
            set
            {
                text = value;
                NotifyPropertyChanged();
            }
        }
        public string Image
        {
            get => image;
            set
            {
                image = value;
                NotifyPropertyChanged();
            }
        }
        public string AccountNumber
        {
            get => accountNumber;
            set
            {
                accountNumber = value;
                NotifyPropertyChanged();
            }
        }
        public int ResourceId
        {
            get => resId;
            set
            {
                resId = value;
                NotifyPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so assigning Text raises a change
        /// for "Text". The event is raised even when the new value equals the old one, and nothing
        /// happens when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
