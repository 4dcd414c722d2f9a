/*
 * A flat form of a card's settings, tied to a group and a user. Where CardSetting has a list of
 * Area objects, this class has four fixed area strings, each with a matching unit string. It also
 * holds the same HUD value, metric flag and temperature thresholds.
 */
namespace SymeVex.Models.QuickView
{
    public class QuickViewCardSettings
    {
        public string GroupId { get; set; }
        public string UserId { get; set; }
        public bool MetricUnit { get; set; }
        /// <summary>
        /// Area1 to Area4 pair with Area1Unit to Area4Unit by number, so this form can hold at most
        /// four areas.
        /// </summary>
        public string Area1 { get; set; }
        public string Area2 { get; set; }
        public string Area3 { get; set; }
        public string Area4 { get; set; }
        public string Area1Unit { get; set; }
        public string Area2Unit { get; set; }
        public string Area3Unit { get; set; }
        public string Area4Unit { get; set; }
        public string VesselHudDisplay { get; set; }
        public bool UsingHighTemp { get; set; }
        public bool UsingLowTemp { get; set; }
        public double HighTemp { get; set; }
        public double HighCriticalTemp { get; set; }
        public double LowTemp { get; set; }
        public double LowCriticalTemp { get; set; }
    }
}
