/*
 * Link record that joins a Barn to a vessel. It keeps both VesselId and the Vessel object, and
 * nothing here keeps them in sync.
 */
using SymeVex.Models.Vessel;
using System;

namespace SymeVex.Models
{
    public class BarnVessels
    {
        //	barnVesselId	string
        public Guid BarnVesselId { get; set; }
        //	barnListId	BarnList
        public Barn Barn { get; set; }
        //	vesselId	Vessel
        public Guid VesselId { get; set; }
        public Vessel.Vessel Vessel { get; set; }
    }
}
