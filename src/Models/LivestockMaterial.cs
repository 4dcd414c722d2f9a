using System;

namespace SymeVex.Models
{
    /// <summary>
    /// MaterialId is a string to match Material.MaterialId, while this row's own id is a Guid.
    /// </summary>
    public class LivestockMaterial
    {
        //livestockMaterialId	string
        public Guid LiveStockMaterialId { get; set; }

        //livestockId	Livestock
        public Livestock Livestock { get; set; }

        //materialId	string
        public string MaterialId { get; set; }

        //material	Material
        public Material Material { get; set; }
    }
}
