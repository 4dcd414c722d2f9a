/*
 * Holds the data of one Vfd record: its identifiers, medication name, start, expiration and
 * creation times, and creating user.
 */
using System;

namespace SymeVex.Models
{
    public class Vfd
    {
        public string VfdId { get; set; }
        public string VfdNumber { get; set; }
        public DateTime StartDttm { get; set; }
        public DateTime ExpirationDttm { get; set; }
        public DateTime CreatedDttm { get; set; }
        public string CreatedUserId { get; set; }
        public string MedicationName { get; set; }
    }
}
