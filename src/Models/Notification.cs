/*
 * Alert notification with a message, a creation time, an alert type and the id and name of the
 * related equipment.
 */
using System;

namespace SymeVex.Models{
public class Notification
{
        public String NotificationId {get;set;} 

        public String Message {get;set;}

        public DateTime CreatedDttm {get;set;} 

        public String AlertEquipmentId {get;set;}

        public String AlertEquipmentName {get;set;} 

        public String AlertType {get;set;} 

}

}
