/*
 * Named group of vessels at a site with mass, headspace and distance values. Unlike most records
 * here, its id is a string rather than a Guid, and Vessels starts null.
 */
using SymeVex.Models.Vessel;
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Group
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string NormalizedGroupName { get; set; }
        public double Mass { get; set; }
        public double Headspace { get; set; }
        public double Distance { get; set; }
        public DateTime CreatedDttm { get; set; }
        public DateTime UpdatedDttm { get; set; }
        public Site Site { get; set; }
        public List<Vessel.Vessel> Vessels { get; set; }
    }
}
