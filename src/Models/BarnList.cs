/*
 * Describes a barn entry under a site. It keeps both BarnVessels link records and a direct list of
 * vessels, and both lists start null.
 */
using SymeVex.Models.Vessel;
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class BarnList
    {
        //	barnListId	string
        public Guid BarnListId { get; set; }
        //	barnName	string
        public string BarnName { get; set; }
        //normalizedBarnName string
        public string NormalizedBarnName { get; set; }
        //	createdDttm	date
        public DateTime CreatedDttm { get; set; }
        //	updatedDttm	date
        public DateTime UpdatedDttm { get; set; }
        /// <summary>
        /// Site and BarnOwner are references that nothing here sets.
        /// </summary>
        public Site Site { get; set; }
        //	barnVessels	[]barnVessels
        public List<BarnVessels> BarnVessels { get; set; }
        //	vessels	[]vessels
        public List<Vessel.Vessel> Vessels { get; set; }
        /// <summary>
        /// The vessel type is written Vessel.Vessel because the imported Vessel namespace shares
        /// the class name.
        /// </summary>
        public User BarnOwner { get; set; }
    }
}
