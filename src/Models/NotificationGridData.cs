/*
 * Row shape for showing a notification in a grid. It adds an IsRead flag that Notification lacks.
 */
using System;
namespace SymeVex.Models
{
    public class NotificationGridData
    {
        public String NotificationId { get; set; }

        public String Message { get; set; }

        public String AlertType { get; set; }

        public bool IsRead { get; set; }

        public DateTime CreatedDttm { get; set; }
    }
}
