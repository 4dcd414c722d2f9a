/*
 * Loads the current user's notifications for the current account and turns them into grid rows for
 * display. Construction starts an unawaited load that does nothing without a connection. The
 * fetched UserNotification list is kept alongside the NotificationGridData rows built from it.
 * Marking all as read replaces both from the service's reply, while marking some as read flags
 * matching entries in both collections in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SymeVex.Interfaces;
using SymeVex.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;

namespace SymeVex.ViewModels
{
    public class NotificationViewModel : BaseViewModel
    {
        private readonly IAuthService _authService;
        private readonly INotificationService _notificationService;

        public List<UserNotification> UserNotifications { get; set; }

        public ObservableCollection<NotificationGridData> NotificationGridData { get; set; }

        public NotificationViewModel()
        {
            _authService = DependencyService.Get<IAuthService>();
            _notificationService = DependencyService.Get<INotificationService>();
            InitializeData();
        }

        /// <summary>
        /// The async void wrapper lets the constructor start the load without awaiting it.
        /// </summary>
        private async void InitializeData()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            if (_authService.HasNoConnection())
            {
                return;
            }

            // Needs App.CurrentUser and App.CurrentAccount to be set before this view model is
            // created.
            UserNotifications = await _notificationService.GetUserNotifications(App.CurrentUser.Id, App.CurrentAccount.AccountId);

            GenerateNotifications(UserNotifications);
        }

        private void GenerateNotifications(List<UserNotification> userNotifications)
        {
            // A null reply leaves the existing grid rows as they were.
            if (userNotifications == null)
            {
                return;
            }

            // A new collection replaces the old one, so rows are rebuilt rather than merged.
            NotificationGridData = new ObservableCollection<NotificationGridData>();

            // Each row flattens the nested Notification fields and converts the creation time to
            // the device's local time.
            foreach (NotificationGridData notification in userNotifications.Select(userNotification => new NotificationGridData
            {
                NotificationId = userNotification.NotificationId,
                Message = userNotification.Notification.Message,
                AlertType = userNotification.Notification.AlertType,
                IsRead = userNotification.IsRead,
                CreatedDttm = userNotification.Notification.CreatedDttm.ToLocalTime()
            }))
            {
                NotificationGridData.Add(notification);
            }

            OnPropertyChanged();
        }

        public async Task MarkAllAsRead()
        {
            UserNotifications = await _notificationService.MarkAllNotificationsAsRead(App.CurrentUser.Id);
            GenerateNotifications(UserNotifications);
        }

        public async Task MarkAsRead(List<string> notificationIds)
        {
            // Only the entries the service returns are flagged, so any requested id missing from
            // its reply stays unread.
            var readNotifications = await _notificationService.MarkNotificationAsRead(App.CurrentUser.Id, notificationIds);

            foreach (UserNotification readUserNotification in readNotifications)
            {
                foreach (UserNotification userNotification
                    in UserNotifications.Where(userNotification => userNotification.NotificationId == readUserNotification.NotificationId))
                {
                    userNotification.IsRead = true;
                }

                foreach (NotificationGridData userNotification
                    in NotificationGridData.Where(userNotification => userNotification.NotificationId == readUserNotification.NotificationId))
                {
                    userNotification.IsRead = true;
                }
            }

            // Rows were changed in place, so the grid property is announced by name so that
            // bindings re-read it.
            OnPropertyChanged(nameof(NotificationGridData));
        }
    }
}
