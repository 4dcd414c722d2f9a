/*
 * Per-material budget progress for one feed group. ConsumedAmount, TotalAmount and Remaining are
 * stored separately, so Remaining is not computed here.
 */
using System;

namespace SymeVex.Models
{
    public class FeedgroupBudgetMaterial
    {
        public Guid FeedGroupBudgetMaterialId { get; set; }
        public Guid MaterialId { get; set; }
        public Feedgroup Feedgroup { get; set; }
        public Material Material { get; set; }
        public double ConsumedAmount { get; set; }
        public int RationIndex { get; set; }
        public double TotalAmount { get; set; }
        public double Remaining { get; set; }
    }
}
