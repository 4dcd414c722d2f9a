/*
 * Tracks a feed group from start to finish. It holds its counts, barn, Adfi, budget and current
 * material, a history of FeedgroupUpdate entries and per-material budget progress. The lists start
 * null.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Feedgroup
    {
        public Guid FeedgroupId { get; set; }
        public string FeedgroupName { get; set; }
        public string NormalizedFeedgroupName { get; set; }
        /// <summary>
        /// The counts are plain integers, and nothing here keeps CurrentCount between InitialCount
        /// and FinalCount.
        /// </summary>
        public int InitialCount { get; set; }
        public int CurrentCount { get; set; }
        public int FinalCount { get; set; }
        public string AccountingName { get; set; }
        public DateTime StartDttm { get; set; }
        public DateTime FinishDttm { get; set; }

        public List<FeedgroupUpdate> FeedgroupUpdates { get; set; }

        public BarnList Barn { get; set; }
        public Adfi Adfi { get; set; }
        public BudgetList Budget { get; set; }
        public Material CurrentMaterial { get; set; }

        public List<FeedgroupBudgetMaterial> FeedgroupBudgetMaterials { get; set; }
    }
}
