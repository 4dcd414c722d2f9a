/*
 * Holds one vessel's data as a view model: its identity and timestamps, its shape measurements,
 * its fill and headspace figures, and its level thresholds, status flags and event times. Almost
 * every member is a plain auto-property, so setting one raises no change notification by itself.
 * The one computed member reads from the signed-in user's account.
 */
using System;
using SymeVex.ViewModels;

namespace SymeVex.Models.Vessel
{
    public class VesselBase : BaseViewModel
    {
        public string VesselId { get; set; }
        public DateTime CreatedDttm { get; set; }
        public string NormalizedName { get; set; }
        public DateTime UpdatedDttm { get; set; }
        public DateTime ReadingFromDate { get; set; }
        public DateTime ReadingToDate { get; set; }

        /// <summary>
        /// The value is always read from App.CurrentUser.Account, and the empty setter throws away
        /// any value assigned to it, including one set by a serializer. Reading the property while
        /// App.CurrentUser is null, as it is after AuthService logs out, throws a
        /// NullReferenceException.
        /// </summary>
        public string ConsumptionCalculationType
        {
            get => App.CurrentUser.Account.ConsumptionCalculationType;
            set { }
        }

        public bool ReverseDistanceGraph { get; set; }

        public string VesselName { get; set; }
        public double MaxDistance { get; set; }
        public double MaxMass { get; set; }
        public double MaxVolume { get; set; }
        public double ConsumptionRate { get; set; }
        public bool UsingStrapping { get; set; }

        public double CurrentMass { get; set; }
        public double HeadspaceVolume { get; set; }
        public double MaterialHeight { get; set; }
        public double HeadspaceDistance { get; set; }
        public double PercentFull { get; set; }
        public double HeadspaceMass { get; set; }
        public string VesselType { get; set; }
        public bool UsingHighLevel { get; set; }
        public bool UsingLowLevel { get; set; }
        /// <summary>
        /// These four level thresholds are ints, so they can hold only whole percents, unlike the
        /// double-valued measurements around them.
        /// </summary>
        public int HighLevelLowPointPercent { get; set; }
        public int HighLevelCriticalPointPercent { get; set; }
        public int LowLevelLowPointPercent { get; set; }
        public int LowLevelCriticalPointPercent { get; set; }
        public string DisplayLevelUnit { get; set; }
        public double Offset { get; set; }
        public double TruckHeadspace { get; set; }
        public double TrucksUntilEmpty { get; set; }
        public double Diameter { get; set; }
        public double StraightWall { get; set; }
        public double TopOpening { get; set; }
        public double TopConeAngle { get; set; }
        public double TopConeHeight { get; set; }
        public double BottomOpening { get; set; }
        public double BottomConeAngle { get; set; }
        public double BottomChuteHeight { get; set; }
        public double BottomOpeningLength { get; set; }
        public double BottomOpeningWidth { get; set; }
        public double BottomConeHeight { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Slope { get; set; }
        public string LiquidUnit { get; set; }
        public double SensorPosition { get; set; }
        public double SensorOffset { get; set; }
        public double Capacity { get; set; }
        public double CalculatedCapacity { get; set; }
        public bool IsPrimary { get; set; }
        public double MinimumActiveChange { get; set; }
        public bool IsRunning { get; set; }
        public double MinimumRunChange { get; set; }
        public bool Medicated { get; set; }
        public bool Fill { get; set; }
        public bool Critical { get; set; }
        public double DeliveredAmount { get; set; }
        public bool VesselHealth { get; set; }
        /// <summary>
        /// DateTime is a value type, so any of these times that is never assigned holds
        /// DateTime.MinValue rather than null. Code that reads them has to treat MinValue as
        /// meaning "no time".
        /// </summary>
        public DateTime FillDttm { get; set; }
        public DateTime LastPrimaryDttm { get; set; }
        public DateTime LastRunningDttm { get; set; }
        public DateTime LastNotPrimaryDttm { get; set; }
        public DateTime EmptyDttm { get; set; }
        public bool HighPointIndicator { get; set; }
        public bool CriticalHighPointIndicator { get; set; }
        public bool LowPointIndicator { get; set; }
        public bool CriticalLowPointIndicator { get; set; }
        public bool ActiveOrder { get; set; }
        public DateTime OrderDeliveryDttm { get; set; }

    }
}
