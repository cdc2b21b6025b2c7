/*
 * Shows a bindable collection of outage notifications as a vertical stack of notification views,
 * each with its own delete button. When the collection is replaced, or when the host page calls
 * ParentPageOnAppearing, the stack and the ID dictionary are cleared. One view is then rebuilt per
 * item, with the item's ID stored in the view's StyleId. A delete click removes the matching view,
 * looks the ID up in the dictionary, and moves the item from the bound collection and the
 * session's active list into the session's deleted list. Rebuild and delete both lock on the bound
 * collection instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DALSALIN.Mobile.Models;
using DALSALIN.Mobile.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace DALSALIN.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsHolderView : ContentView
    {
        /// <summary>
        /// Maps a notification ID to the StyleId of its view. The StyleId is set to the ID, so key
        /// and value are equal for every entry. The dictionary is cleared on each rebuild, so it
        /// only holds entries for the views currently shown.
        /// </summary>
        private Dictionary<string, string> NoticationIDToViewRelationDictionary = new Dictionary<string, string>();
        public NotificationsHolderView()
        {
            InitializeComponent();
            NoticationIDToViewRelationDictionary.Clear();
        }

        /// <summary>
        /// Rebuilds from the current collection. This call is needed because adding or removing
        /// items inside the same ObservableCollection does not fire the property-changed callback,
        /// which runs only when the property gets a new value.
        /// </summary>
        public void ParentPageOnAppearing()
        {
            ReloadNotificationsStack(this);
        }

        public readonly static BindableProperty OutagesNotificationsProperty = BindableProperty.Create(
          "OutagesNotifications",
          typeof(ObservableCollection<OutageNotificationInfo>),
          typeof(NotificationsHolderView), defaultBindingMode: BindingMode.TwoWay, propertyChanged:OnOutageNotificationsPropertyChanged);

        private static void OnOutageNotificationsPropertyChanged(BindableObject bindable, object
           oldValue, object newValue)
        {
            // Exceptions from the rebuild are logged to telemetry instead of escaping from the
            // property change.
            try
            {
                ReloadNotificationsStack((NotificationsHolderView)bindable);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, typeof(NotificationsHolderView), nameof(OnOutageNotificationsPropertyChanged));
            }
        }

        private static void ReloadNotificationsStack(NotificationsHolderView notificationsHolder)
        {
            if (notificationsHolder.OutagesNotifications == null)
                return;
            // DeleteNotification takes the same lock, so a delete cannot run between clearing the
            // stack and refilling it.
            lock (notificationsHolder.OutagesNotifications)
            {
                notificationsHolder.NotificationsHolderStackLayout.Children.Clear();
                notificationsHolder.NoticationIDToViewRelationDictionary.Clear();
                AddNotificationToHolder(notificationsHolder, notificationsHolder.OutagesNotifications);
            }
        }

        public StackLayout NotificationsHolderStackLayout { get { return stkNotificationsHolder; } }

        public ObservableCollection<OutageNotificationInfo> OutagesNotifications
        {
            get
            {
                return (ObservableCollection<OutageNotificationInfo>)GetValue(OutagesNotificationsProperty);
            }
            set => SetValue(OutagesNotificationsProperty, value);
        }

        private static void AddNotificationToHolder(NotificationsHolderView notificationsHolder, ObservableCollection<OutageNotificationInfo> notificationsTobeAdded)
        {
            if (notificationsTobeAdded == null) return;
            foreach (var notification in notificationsTobeAdded)
            {
                // A notification with a null or whitespace ID still gets a view, but
                // SetNotificationId skips it. Deleting such a view removes only the view and
                // leaves the item in the collections.
                var outageNotificationView = new OutageNotificationView();
                outageNotificationView.StyleId = notification.ID;
                notificationsHolder.SetNotificationId(notification.ID, outageNotificationView.StyleId);

                outageNotificationView.BindingContext = notification;
                // The handler captures this particular view, so each delete button passes its own
                // StyleId.
                outageNotificationView.DeleteButton.Clicked += (sender, e) =>
                {
                    notificationsHolder.DeleteNotification(outageNotificationView.StyleId);
                };
                notificationsHolder.NotificationsHolderStackLayout.Children.Add(outageNotificationView);
            }
        }

        private void DeleteNotification(string IdofViewTobeDeleted)
        {
            try
            {
                lock (OutagesNotifications)
                {
                    var viewTobeRemoved = NotificationsHolderStackLayout.Children.FirstOrDefault(q => q.StyleId == IdofViewTobeDeleted);
                    if (viewTobeRemoved != null)
                    {
                        NotificationsHolderStackLayout.Children.Remove(viewTobeRemoved);
                    }
                    // The lookup returns the dictionary value equal to the view ID. Both were set
                    // from notification.ID, so view "A7" yields "A7", and an ID absent from the
                    // dictionary yields null, which skips the collection updates.
                    var outageNotificationId = GetNotificationIDForViewID(IdofViewTobeDeleted);
                    if (!string.IsNullOrEmpty(outageNotificationId))
                    {
                        // FirstOrDefault yields null when no item carries the ID, and that null is
                        // then passed to all three calls below.
                        var notificationTobeRemoved =
                                OutagesNotifications.FirstOrDefault(q => q.ID == outageNotificationId);
                        OutagesNotifications.Remove(notificationTobeRemoved);
                        AppSession.UserDeletedNotifications.Add(notificationTobeRemoved);
                        AppSession.ActiveOutagesNotifications.Remove(notificationTobeRemoved);
                    }

                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error("exception while deleting the notification with delete button and details are", ex, this.GetType(), nameof(DeleteNotification));

            }
        }

        /// <summary>
        /// Overwrites an existing entry, so for a duplicate ID only the last view's value is kept.
        /// </summary>
        private void SetNotificationId(string notificationId, string notificationViewUniqueId)
        {
            if (string.IsNullOrWhiteSpace(notificationId))
            {
                return;
            }
            if (NoticationIDToViewRelationDictionary.ContainsKey(notificationId))
            {
                NoticationIDToViewRelationDictionary[notificationId] = notificationViewUniqueId;
            }
            else
            {
                NoticationIDToViewRelationDictionary.Add(notificationId, notificationViewUniqueId);
            }
        }

        private string GetViewIdFromNotificationId(string notificationId)
        {
            if (NoticationIDToViewRelationDictionary.ContainsKey(notificationId))
            {
                return NoticationIDToViewRelationDictionary[notificationId];
            }
            return null;
        }

        private string GetNotificationIDForViewID(string notificationViewUniqueId)
        {
            // Scans the dictionary's values linearly, copying them to a list first, so each delete
            // costs time proportional to the number of shown notifications.
            return NoticationIDToViewRelationDictionary.Values.ToList().FirstOrDefault(q => q == notificationViewUniqueId);
        }
    }

    public class OutageEventType
    {
    }
}
