/*
 * A vessel's chart points grouped under an id, with a flag marking whether the group is expanded.
 */
using System.Collections.Generic;

namespace SymeVex.Models.QuickView
{
    public class GroupChartData
    {
        public string GroupId { get; set; }
        public bool IsExpanded { get; set; }

        public GroupChartData() { }

        public string VesselName { get; set; }
        public List<ChartData> Items { get; set; }
    }
}
