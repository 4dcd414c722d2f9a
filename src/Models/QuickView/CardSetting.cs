/*
 * Display settings for one card: the HUD value, a metric flag, the list of Area slots, and
 * optional high and low temperature thresholds, each with a separate critical level.
 */
using System.Collections.Generic;

namespace SymeVex.Models.QuickView
{
    public class CardSetting
    {
        public string HudDisplayValue { get; set; }
        public bool MetricUnit { get; set; }
        public List<Area> Areas { get; set; }
        public bool UsingHighTemp { get; set; }
        public bool UsingLowTemp { get; set; }
        public double HighTemp { get; set; }
        public double HighCriticalTemp { get; set; }
        public double LowTemp { get; set; }
        public double LowCriticalTemp { get; set; }
    }

}
