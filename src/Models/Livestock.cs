using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    /// <summary>
    /// Materials are reachable two ways, through LivestockMaterials rows and the direct Materials
    /// list; these are kept separately. AccountId is a string, not a Guid.
    /// </summary>
    public class Livestock
    {
        //livestockId	guid
        public Guid LivestockId { get; set; }

        //livestockName	string
        public String LivestockName { get; set; }

        //	description	string
        public String Description { get; set; }

        //	accountId	guid
        public String AccountId { get; set; }

        //	livestockMaterials	list of livestockMaterials
        public List<LivestockMaterial> LivestockMaterials { get; set; }

        // native property for materials in livestock
        public List<Material> Materials { get; set; }
    }
}
