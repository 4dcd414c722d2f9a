using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    /// <summary>
    /// Holds both a single VendorEmail and an Email list; nothing in this class keeps them in step.
    /// </summary>
    public class Vendor
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid VendorId { get; set; } //uniqueidentifier
        public string VendorName { get; set; }
        public string NormalizedVendorName { get; set; }
        public string VendorEmail { get; set; }

        public string VendorPhone { get; set; }

        public Account Account { get; set; }
        public Address Address { get; set; }
        public List<Email> Email { get; set; }



    }
}
