/*
 * Snapshot of a feed group change: head count, reason, comment and time, plus copies of the feed
 * group's own fields and links. Unlike Feedgroup, its counts are doubles and its start field is
 * StartedDttm.
 */
using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class FeedgroupUpdate
    {
        public Guid FeedGroupUpdateId { get; set; }
        public double HeadCount { get; set; }
        public string Reason { get; set; }
        public string Comment { get; set; }
        public DateTime UpdatedDttm { get; set; }

        public Guid FeedgroupId { get; set; }
        public string FeedgroupName { get; set; }
        public string NormalizedFeedgroupName { get; set; }
        public double InitialCount { get; set; }
        public double CurrentCount { get; set; }
        public double FinalCount { get; set; }
        public string AccountingName { get; set; }
        public DateTime StartedDttm { get; set; }
        public DateTime FinishDttm { get; set; }

        /// <summary>
        /// Barn is typed Barn here, while Feedgroup.Barn is a BarnList, so the values need
        /// converting when copied between the two.
        /// </summary>
        public Barn Barn { get; set; }
        public Adfi Adfi { get; set; }

        public List<FeedgroupBudgetMaterial> FeedgroupBudgetMaterials { get; set; }
    }
}
