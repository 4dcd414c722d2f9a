/*
 * Wraps the backend notification endpoints: listing a user's notifications for an account, reading
 * the unread count, and marking all or selected notifications as read. Each method builds the
 * route, serializes any body to JSON, and returns what the shared IHttpService deserializes.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SymeVex.Services.Shared
{
    public class NotificationService : INotificationService
    {
        private readonly IHttpService _httpService;

        public NotificationService ()
        {
            _httpService = DependencyService.Get<IHttpService>();
        }

        public async Task<List<UserNotification>> GetUserNotifications(string userId, string accountId)
        {
            return await _httpService.GetAsync<List<UserNotification>>($"api/notification/GetAllUserNotificationsByUserId/{userId}/{accountId}");
        }

        public async Task<dynamic> GetUnreadNotificationCountByUserId(string userId, string accountId)
        {
            // The count comes back as dynamic, so only the server response fixes its shape.
            // Mistakes surface at the caller's member access, not at compile time.
            return await _httpService.GetAsync<dynamic>($"api/notification/GetUnreadNotificationCountByUserId/{userId}/{accountId}");
        }

        public async Task<List<UserNotification>> MarkAllNotificationsAsRead(string userId)
        {
            // The user ID is serialized on its own, so the body is a quoted JSON string, not an
            // object.
            var content = new StringContent(JsonConvert.SerializeObject(userId), Encoding.UTF8, "application/json");

            return await _httpService.PutAsync<List<UserNotification>>($"api/notification/MarkAllNotificationsAsRead", content);
        }

        public async Task<List<UserNotification>> MarkNotificationAsRead(string userId, List<string> notificationIds)
        {
            var content = new StringContent(JsonConvert.SerializeObject(notificationIds), Encoding.UTF8, "application/json");

            // Here the user ID goes in the route, and the body carries the JSON array of
            // notification IDs.
            return await _httpService.PutAsync<List<UserNotification>>($"api/notification/MarkNotificationsAsRead/{userId}", content);
        }
    }
}
