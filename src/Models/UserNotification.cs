/*
 * Links a user to a notification and records whether that user has read it.
 */
namespace SymeVex.Models
{
    public class UserNotification
    {

        public string UserId { get; set; }
        public User User { get; set; }

        public string NotificationId { get; set; }
        public Notification Notification { get; set; }

        public bool IsRead { get; set; }
    }

}
