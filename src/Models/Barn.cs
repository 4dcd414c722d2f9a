using SymeVex.Models.Vessel;
using System;

namespace SymeVex.Models

{
    /// <summary>
    /// Holds no site or vessel list; BarnList and BarnVessels carry those.
    /// </summary>
    public class Barn
    {
        //	barnId	guid
        public Guid BarnId { get; set; }
        //	barnName	string
        public string BarnName { get; set; }
        //	normalizedBarnName	string
        public string NormalizedBarnName { get; set; }
        //	createdDttm	datetime
        public DateTime CreatedDttm { get; set; }  //   createdDttm	date
        //	updatedDttm	datetime
        public DateTime UpdatedDttm { get; set; }  //   updatedDttm	date
        /// <summary>
        /// The owner is a full User object, not an id.
        /// </summary>
        public User BarnOwner { get; set; }
    }
}
