/*
 * One named chart series of ChartData points, tagged with a category type.
 */
using System.Collections.Generic;

namespace SymeVex.Models.QuickView
{
    public class SeriesChartData
    {
        public SeriesChartData() { }
        public string CategoryType { get; set; }
        public string Name { get; set; }
        public List<ChartData> Items { get; set; }
    }
}
