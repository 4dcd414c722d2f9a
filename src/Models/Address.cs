using System;

namespace SymeVex.Models
{
    public class Address
    {
        public Guid AddressId { get; set; }   //   addressId	guid

        public string AddressLine1 { get; set; }  //	addressLine1	string
        // addressLine2 string
        public object AddressLine2 { get; set; }
        public string City { get; set; }  //	city	string
        public string State { get; set; }  // state	string
        public string Zip { get; set; }   //	zip	string
        public string Country { get; set; }   //	country	string
        /// <summary>
        /// Unset coordinates are 0, not missing, so an address with no location reads as 0,0.
        /// </summary>
        public double Latitude { get; set; }  //	latitude	float
        public double Longitude { get; set; } //	longitude	float
        public DateTime CreatedDttm { get; set; }
        /// <summary>
        /// Named UpdateDttm, while the field comment and other models use UpdatedDttm; name-based
        /// mapping must use this spelling.
        /// </summary>
        public DateTime UpdateDttm { get; set; }  //updatedDttm	datetime
        // billingAddress	boolean

        public bool BillingAddress { get; set; }
    }
}
