/*
 * Declares async notification calls keyed by user id, and by account id for reads. They cover
 * listing notifications, an unread count typed as object, and marking all or chosen ids as read,
 * each returning a notification list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models;

namespace SymeVex.Interfaces
{
    public interface INotificationService
    {
        Task<List<UserNotification>> GetUserNotifications(string userId, string accountId);
        Task<object> GetUnreadNotificationCountByUserId(string userId, string accountId);
        Task<List<UserNotification>> MarkAllNotificationsAsRead(string userId);
        Task<List<UserNotification>> MarkNotificationAsRead(string userId, List<string> notificationIds);
    }
}
