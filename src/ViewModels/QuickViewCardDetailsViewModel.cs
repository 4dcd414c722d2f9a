/*
 * Wraps one QuickViewVesselGroup for a card details view, exposing its name, the first vessel's
 * site name and its vessels as bindable properties that write straight through to the group. The
 * two chart methods fetch readings for a chosen date from IVesselService and convert each SentDttm
 * to local time. They then reset the vessel's chart collection and let the Vessel model rebuild
 * its series.
 */
using System.Collections.Generic;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using StackLayout = Xamarin.Forms.StackLayout;

namespace SymeVex.ViewModels
{
    public class QuickViewCardDetailsViewModel : BaseViewModel
    {

        #region Variables and property setters

        IVesselService _vesselService;
        IConversionService _convertService;

        QuickViewVesselGroup QuickViewVesselGroup { get; set; }

         public string GroupName
        {
            get => QuickViewVesselGroup.GroupName;
            set
            {
                QuickViewVesselGroup.GroupName = value;
                OnPropertyChanged();
            }
        }

        public string SiteName
        {
            // The site name comes from the first vessel; with no vessels or no site, it reads
            // null.
            get => QuickViewVesselGroup.Vessels?.Count > 0 ? QuickViewVesselGroup.Vessels[0].Site?.SiteName : null;
            set
            {
                // Writes to the first vessel's site, so the group needs at least one vessel that
                // has a site.
                QuickViewVesselGroup.Vessels[0].Site.SiteName = value;
                OnPropertyChanged();
            }
        }

        public List<Vessel> Vessels
        {
            get => QuickViewVesselGroup.Vessels;
            set
            {
                QuickViewVesselGroup.Vessels = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructor 

        /// <summary>
        /// Wraps the given vessel group, or an empty one when none is given
        /// </summary>
        public QuickViewCardDetailsViewModel(QuickViewVesselGroup quickViewVesselGroup)
        {
            _vesselService = DependencyService.Get<IVesselService>();
            _convertService = DependencyService.Get<IConversionService>();

            QuickViewVesselGroup = (quickViewVesselGroup ?? new QuickViewVesselGroup());

        }

        #endregion

        #region Other Methods

        public async Task GetReadingForChart(Vessel vessel, DateTime dateTime, string type)
        {
            // Each distance sensor's readings are fetched in turn, one awaited request per sensor.
            foreach(Sensor sensor in vessel.DistanceSensors)
            {
                sensor.Readings = await _vesselService.GetVesselReadingsOnSelectedDttm(dateTime, sensor.SensorId);

                if (sensor.Readings != null)
                {
                    foreach (Reading reading in sensor.Readings)
                    {
                        reading.SentDttm = reading.SentDttm.ToLocalTime();
                    }
                }
            }

            // A type of "Chart" resets ChartData and any other value resets ConsumptionChartData;
            // SetChartData then receives the same type.
            if (type == "Chart")
                vessel.ChartData = new ObservableCollection<SeriesChartData>();
            else
                vessel.ConsumptionChartData = new ObservableCollection<SeriesChartData>();

            vessel.SetChartData(vessel, type);
                            
            OnPropertyChanged();
        }

        public async Task GetReadingForTempProbeChart(Vessel vessel, DateTime dateTime)
        {
            vessel.TempProbeSensor.Readings = await _vesselService.GetVesselReadingsOnSelectedDttm(dateTime, vessel.TempProbeSensor.SensorId);
            
            // With no readings, the existing chart data is left untouched and no change is raised.
            if (vessel.TempProbeSensor.Readings == null)
            {
                return;
            }

            foreach (Reading reading in vessel.TempProbeSensor.Readings)
            {
                reading.SentDttm = reading.SentDttm.ToLocalTime();
            }

            vessel.ChartData = new ObservableCollection<SeriesChartData>();

            vessel.SetTempProbeChartData();

            // The empty-name notification makes bindings re-read every property after the chart
            // rebuild.
            OnPropertyChanged();
        }

        #endregion
    }
}
