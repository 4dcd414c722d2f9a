using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class User
    {
        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public string Id { get; set; } 
        public string Email { get; set; } 
        public string Password { get; set; } 
        public string UserName { get; set; } //nvarchar(256)
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string Token { get; set; }
        public DateTime CreatedDttm { get; set; }
        public DateTime LastActiveDttm { get; set; }
        /// <summary>
        /// Stored separately; nothing here derives it from FirstName and LastName.
        /// </summary>
        public string FullName { get; set; }
        public Account Account { get; set; }
        /// <summary>
        /// These lists are not created here and stay null until assigned.
        /// </summary>
        public List<Role> Roles { get; set; }
        public List<Notification> Notifications { get; set; }
        public List<UserVessel> UserVessels { get; set; }
        /// <summary>
        /// A single string, unlike the Roles and Notifications lists.
        /// </summary>
        public string AssignedAccounts { get; set; }
        public bool PointOfContact { get; set; }
    }
}
