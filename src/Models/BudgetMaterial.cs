/*
 * One material line of a budget list, with an amount and an integer MaterialIndex. MaterialId and
 * Material are not kept in sync here.
 */
using System;

namespace SymeVex.Models
{
    public class BudgetMaterial
    {
        //	budgetMaterialId	guid
        public Guid BudgetMaterialId { get; set; }
        //	budgetListId	BudgetList
        public BudgetList Budget { get; set; }
        // materialId guid
        public Guid MaterialId { get; set; }
        //	material	Material
        public Material Material { get; set; }
        public double Amount { get; set; }
        public int MaterialIndex { get; set; }
    }
}
