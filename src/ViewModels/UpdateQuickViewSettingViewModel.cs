using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SymeVex.Enum;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using Xamarin.Forms;

namespace SymeVex.ViewModels
{
    /// <summary>
    /// Edits one vessel group's quick view card: four display areas (each a field plus a unit), the
    /// HUD value, the unit system and the temperature probe thresholds. Saving posts the result
    /// through the state persistence service and broadcasts it.
    /// </summary>
    public class UpdateQuickViewSettingViewModel : BaseViewModel
    {
        //dependency injection for statePersistance service
        private readonly IStatePersistentService _statePersistenceService;

        // public list decleration for pickers
        public List<string> HudDisplayList { get; set; } = new List<string>() { "Percent Full", "Mass", "Material Height", "Volume" };
       
        // public list decleration for Dashboard layout pickers
        public QuickViewFieldAndTitle SelectedArea1Field { get; set; }
        public string SelectedArea1Unit { get; set; }
        public QuickViewFieldAndTitle SelectedArea2Field { get; set; }
        public string SelectedArea2Unit { get; set; }
        public QuickViewFieldAndTitle SelectedArea3Field { get; set; }
        public string SelectedArea3Unit { get; set; }
        public QuickViewFieldAndTitle SelectedArea4Field { get; set; }
        public string SelectedArea4Unit { get; set; }
        public string SelectedVesselHudDisplay { get; set; }
        public bool SelectedMetricUnit { get; set; }
        public List<QuickViewFieldAndTitle> DefaultQuickViewFieldAndTitle { get; set; }

        /// <summary>
        /// Read straight from the group and the signed-in user; the empty setter drops any value a
        /// binding writes back.
        /// </summary>
        public string GroupId { get => QuickViewVesselGroup.GroupId; set {} }
        public string UserId { get => App.CurrentUser.Id; set {} }

        //public service and unit picker list decleration
        public List<string> DistanceUnits { get; set;}
        public List<string> VolumeUnits { get; set; }
        public List<string> MassUnits { get; set; }
        bool isBusy;
        public CardSetting CardSettings { get; set; }
        public bool UsingHighTempSetting { get; set; } 
        public bool UsingLowTempSetting { get; set; } 
        public double HighTempSetting { get; set; }
        public double HighCriticalTempSetting { get; set; } 
        public double LowTempSetting { get; set; } 
        public double LowCriticalTempSetting { get; set; }
        public bool LowTempError { get; set; }
        public bool LowCriticalTempError { get; set; }
        public bool HighTempError { get; set; }
        public bool HighCriticalTempError { get; set; }
        public bool LowTempTooHighError { get; set; }
        public bool HighTempTooLowError { get; set; }
        public bool EnabledUpdateButton { get; set; }
        /// <summary>
        /// Recomputed on every read: true when any sensor on any vessel in the group has type
        /// "Temperature Probe".
        /// </summary>
        public bool ShowTempProbeSetting { get => QuickViewVesselGroup.Vessels.Any(v=> v.Sensors.Any(s=> s.SensorType.Type == "Temperature Probe")); set {} }
        public double MaxTempProbeTemp { get; set; }
        public double MinTempProbeTemp { get; set; }
        public string TempProbeUnit { get; set; }

        public QuickViewVesselGroup QuickViewVesselGroup { get; set; }

        //update button to store all user input
        public ICommand UpdateCommand { get; set; }

        public bool IsBusy
        {
            get { return isBusy; }
            set {
                isBusy = value;
                // An empty property name tells bindings that every property changed, so each set
                // of IsBusy refreshes the whole page.
                OnPropertyChanged("");
            }
        }

        public UpdateQuickViewSettingViewModel(QuickViewVesselGroup group) 
        {
            _statePersistenceService =  DependencyService.Get<IStatePersistentService>();
            IsBusy = false;

            //Sets the QuickViewVesselGroup prop to be the selected vesselGroup
            QuickViewVesselGroup = group;
            //Instantiate the CardSettings property
            CardSettings = new CardSetting();

            //Loop through vessels and find a vessel that cantains a temp probe sensor
            Vessel vess = null;
            // Only the first vessel holding a temperature probe supplies the range and unit. With
            // none, the range stays 0 and TempProbeUnit stays null, which makes UnitSystemToggled
            // skip conversion.
            foreach (Vessel v in QuickViewVesselGroup.Vessels)
            {
                if (v.Sensors.Find(s => s.SensorType.Type == "Temperature Probe") != null)
                {
                    vess = v;
                    break;
                }
            }

            //If a vessel with a temp probe sensor is found, then we set those corresponding QuickViewVesselGroup props using the values from the found vessel
            if (vess != null)
            {
                MaxTempProbeTemp = vess.TempProbeMaxValue;
                MinTempProbeTemp = vess.TempProbeMinValue;
                TempProbeUnit = vess.TempProbeUnit;
            }

            // The subscription type comes from the first sensor of the first vessel only; any null
            // along the chain selects the non-FeedView field list.
            if (group.Vessels?.FirstOrDefault()?.Sensors?.FirstOrDefault()?.Subscription?.SubscriptionType == "FeedView")
            {
              
                // FeedView groups drop the site and material fields, and other groups drop the
                // feed bin, farm and barn fields, so the pickers only offer fields that apply.
                DefaultQuickViewFieldAndTitle = new DefaultQuickViewFieldAndTitle().DefaultTitleAndFields.FindAll(ft => ft.Title != "Vessel" && ft.Title != "Material" && ft.Title != "Site" && ft.Title != "Site Group" && ft.Title != "Site Owner" && ft.Title != "Material Height");
               
            }
            else
            {
                // Sets the DefaultQuickViewFieldAndTitle prop to hide fields that don't apply to the user's subscription plan
                DefaultQuickViewFieldAndTitle = new DefaultQuickViewFieldAndTitle().DefaultTitleAndFields.FindAll(ft => ft.Title != "Feed Bin" && ft.Title != "Feed Bin Owner" && ft.Title != "Empty Date" && ft.Title != "Ration" && ft.Title != "Farm" && ft.Title != "Farm Group" && ft.Title != "Farm Owner" && ft.Title != "Barn" && ft.Title != "Barn Owner" && ft.Title != "Ration Height" && ft.Title != "Feedgroup" && ft.Title != "ADFI" && ft.Title != "Headcount");
                
            }
            
            //Check if the selected vesselGroup had any card settings stored.
            if (group.CardSettings != null)
            {
                //If the group already had card settings, then we assign it to the CardSettings prop
                CardSettings = group.CardSettings;
            }
            else
            {
                //If the group did not have card setting, instantiate a new carsSettings and set the properties according to default values
                CardSettings = new CardSetting() { HudDisplayValue = "Percent Full", MetricUnit = false, Areas = new List<Area>() };

                // Sets default value of "mass" for the first arena/area, and sets the corresponding Field and Title accordingly
                var mass = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "lastReading.mass", StringComparison.CurrentCultureIgnoreCase));
                // Areas are added in slot order; indices 0 to 3 later feed the Area1 to Area4
                // pickers.
                var massArea = new Area { Field = mass.Field, Title = mass.Title };
                CardSettings.Areas.Add(massArea);

                // Sets default value of "Headspace Mass" for the second arena/area, and sets the corresponding Field and Title accordingly
                var headMass = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "headspaceMass", StringComparison.CurrentCultureIgnoreCase));
                var headMassArea = new Area { Field = headMass.Field, Title = headMass.Title };
                CardSettings.Areas.Add(headMassArea);

                // Sets default value of "Volume" for the third arena/area, and sets the corresponding Field and Title accordingly
                var volume = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "lastReading.volume", StringComparison.CurrentCultureIgnoreCase));
                var volumeArea = new Area { Field = volume.Field, Title = volume.Title };
                CardSettings.Areas.Add(volumeArea);

                // Sets default value of "Material Height" for the fourth arena/area, and sets the corresponding Field and Title accordingly
                var height = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "materialHeight", StringComparison.CurrentCultureIgnoreCase));
                var heightArea = new Area { Field = height.Field, Title = height.Title };
                CardSettings.Areas.Add(heightArea);
            }




            // Checks if the selected vesselGroup's card settings is not null
            if (CardSettings != null)
            {
                // Sets value of SelectedField(s) of area's data grid to be values that are also in the DefaultQuickViewFieldAndTitle and are not null
                 var area1field = DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, CardSettings.Areas[0].Field, StringComparison.CurrentCultureIgnoreCase));
                 var area2field = DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, CardSettings.Areas[1].Field, StringComparison.CurrentCultureIgnoreCase));
                 var area3field = DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, CardSettings.Areas[2].Field, StringComparison.CurrentCultureIgnoreCase));
                 var area4field = DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, CardSettings.Areas[3].Field, StringComparison.CurrentCultureIgnoreCase));

                // A slot whose stored field is not offered for this subscription falls back to
                // that slot's default field.
                SelectedArea1Field = area1field ?? DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, "lastReading.mass", StringComparison.CurrentCultureIgnoreCase));
                SelectedArea2Field = area2field ?? DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, "headspaceMass", StringComparison.CurrentCultureIgnoreCase));
                SelectedArea3Field = area3field ?? DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, "lastReading.volume", StringComparison.CurrentCultureIgnoreCase));
                SelectedArea4Field = area4field ?? DefaultQuickViewFieldAndTitle.Find(df => string.Equals(df.Field, "materialHeight", StringComparison.CurrentCultureIgnoreCase));

                // sets selected metric and card setting values equal to selected group data
                SelectedMetricUnit = CardSettings.MetricUnit;
                SelectedVesselHudDisplay = CardSettings.HudDisplayValue;

                UsingLowTempSetting = CardSettings.UsingLowTemp;
                UsingHighTempSetting = CardSettings.UsingHighTemp;

                LowTempSetting = CardSettings.LowTemp;
                HighTempSetting = CardSettings.HighTemp;

                LowCriticalTempSetting = CardSettings.LowCriticalTemp;
                HighCriticalTempSetting = CardSettings.HighCriticalTemp;
            }

            // Sets the unit pickers according to the values of the selected group
            SetUnitPicker(CardSettings.MetricUnit);
            // Sets the selected units one time.
            SetUnitPickerSelectedValue(false);

            // Creates the UpdateCommand command object
            UpdateCommand = new Command(async () => await UpdateQuickViewSetting());
        }
        // onOff toggle for Unit System At Bin Layout
        public void UnitSystemToggled(bool onOff)
        {
            SelectedMetricUnit = onOff;
            SetUnitPicker(onOff);
            // Stored units belong to the old system, so each area takes the new list's default
            // instead.
            SetUnitPickerSelectedValue(true);
            EnabledUpdateButton = true;

            if (TempProbeUnit != null)
            {
                if (SelectedMetricUnit)
                {
                    // Converting only when the unit differs means switching to the system already
                    // in use leaves the range untouched.
                    if (TempProbeUnit == "F")
                    {
                        // Example: 212°F gives (212 − 32) × 5/9 = 100°C. Math.Round rounds to
                        // whole degrees, with halves going to the even number.
                        MaxTempProbeTemp = Math.Round((MaxTempProbeTemp - 32) * (5.0 / 9), 0);
                        MinTempProbeTemp = Math.Round((MinTempProbeTemp - 32) * (5.0 / 9), 0);
                        TempProbeUnit = "C";
                    }
                }
                else
                {
                    if (TempProbeUnit == "C")
                    {
                        // Example: 100°C gives 100 × 1.8 + 32 = 212°F, and 2.5°C gives 36.5, which
                        // rounds to 36°F.
                        MaxTempProbeTemp = Math.Round((MaxTempProbeTemp * 1.8) + 32, 0);
                        MinTempProbeTemp = Math.Round((MinTempProbeTemp * 1.8) + 32, 0);
                        TempProbeUnit = "F";
                    }
                }
            }

            OnPropertyChanged("");
        }


        /// <summary>
        /// Matches each area's field by lowercase substring, checking mass, then volume, then
        /// distance or height, so "headspaceMass" takes a mass unit. A field matching none keeps
        /// its previous unit. With defaultValue true the first list entry is used (the second for
        /// distance); otherwise the unit stored at the same area index is used.
        /// </summary>
        public void SetUnitPickerSelectedValue(bool defaultValue)
        {
            if (SelectedArea1Field.Field.ToLower().Contains("mass"))
            {
                SelectedArea1Unit = defaultValue ? MassUnits[0] : CardSettings.Areas[0].Unit;
                
            }
            else if (SelectedArea1Field.Field.ToLower().Contains("volume"))
            {
                SelectedArea1Unit = defaultValue ? VolumeUnits[0] : CardSettings.Areas[0].Unit;
                
            }
            else if (SelectedArea1Field.Field.ToLower().Contains("distance") || SelectedArea1Field.Field.ToLower().Contains("height"))
            {
                SelectedArea1Unit = defaultValue ? DistanceUnits[1] : CardSettings.Areas[0].Unit;
            }

            if (SelectedArea2Field.Field.ToLower().Contains("mass"))
            {
                SelectedArea2Unit = defaultValue ? MassUnits[0] : CardSettings.Areas[1].Unit;
                
            }
            else if (SelectedArea2Field.Field.ToLower().Contains("volume"))
            {
                SelectedArea2Unit = defaultValue ? VolumeUnits[0] : CardSettings.Areas[1].Unit;                
            }
            else if (SelectedArea2Field.Field.ToLower().Contains("distance") || SelectedArea2Field.Field.ToLower().Contains("height"))
            {
                SelectedArea2Unit = defaultValue ? DistanceUnits[1] : CardSettings.Areas[1].Unit;
            }

            if (SelectedArea3Field.Field.ToLower().Contains("mass"))
            {
                SelectedArea3Unit = defaultValue ? MassUnits[0] : CardSettings.Areas[2].Unit;                
            }
            else if (SelectedArea3Field.Field.ToLower().Contains("volume"))
            {
                SelectedArea3Unit = defaultValue ? VolumeUnits[0] : CardSettings.Areas[2].Unit;
            }
            else if (SelectedArea3Field.Field.ToLower().Contains("distance") || SelectedArea3Field.Field.ToLower().Contains("height"))
            {
                SelectedArea3Unit = defaultValue ? DistanceUnits[1] : CardSettings.Areas[2].Unit;
            }

            if (SelectedArea4Field.Field.ToLower().Contains("mass"))
            {
                SelectedArea4Unit = defaultValue ? MassUnits[0] : CardSettings.Areas[3].Unit;
            }
            else if (SelectedArea4Field.Field.ToLower().Contains("volume"))
            {
                SelectedArea4Unit = defaultValue ? VolumeUnits[0] : CardSettings.Areas[3].Unit;
            }
            else if (SelectedArea4Field.Field.ToLower().Contains("distance") || SelectedArea4Field.Field.ToLower().Contains("height"))
            {
                SelectedArea4Unit = defaultValue ? DistanceUnits[1] : CardSettings.Areas[3].Unit;
            }

            //notifying UI that my value has changed, requests update. 
            OnPropertyChanged("");
        }
        // Sets the list values of the unit pickers to values applicable to its respected unit system
        public void SetUnitPicker(bool metricUnit)
        {
            // The mass and volume lists must hold at least one entry and the distance list at
            // least two, since callers read MassUnits[0], VolumeUnits[0] and DistanceUnits[1].
            if (metricUnit)
            {
                DistanceUnits = DistanceMetricUnit.Units;
                MassUnits = MassMetricUnit.Units;
                VolumeUnits = VolumeMetricUnit.Units;
            }
            else
            {
                DistanceUnits = DistanceUsUnit.Units;
                MassUnits = MassUsUnit.Units;
                VolumeUnits = VolumeUsUnit.Units;
            }
            //notifying UI that my value has changed, requests update.
            OnPropertyChanged("");
        }
        // Sets the default value of the units in the picker
        public void SetDefaultUnit()
        {
            // Same defaults as SetUnitPickerSelectedValue(true): the distance slot takes the
            // second entry.
            SelectedArea1Unit = MassUnits[0];
            SelectedArea2Unit = MassUnits[0];
            SelectedArea3Unit = VolumeUnits[0];
            SelectedArea4Unit = DistanceUnits[1];
            //notifying UI that my value has changed, requests update.
            OnPropertyChanged("");
        }
        // Sets the default value of fields into picker 
        public void SetDefaultField()
        {
            // Resets the fields, HUD value, unit system flag and temperature switches, but not the
            // units or unit lists. The fourth slot defaults to "lastReading.sentDttm" here. With
            // both switches off no temperature error can apply, so the update button is enabled.
            SelectedArea1Field = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "lastReading.mass", StringComparison.CurrentCultureIgnoreCase));
            SelectedArea2Field = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "headspaceMass", StringComparison.CurrentCultureIgnoreCase));
            SelectedArea3Field = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "lastReading.volume", StringComparison.CurrentCultureIgnoreCase));
            SelectedArea4Field = DefaultQuickViewFieldAndTitle.Find(ft => string.Equals(ft.Field, "lastReading.sentDttm", StringComparison.CurrentCultureIgnoreCase));
            SelectedVesselHudDisplay = "Percent Full";
            SelectedMetricUnit = false;
            UsingLowTempSetting = false;
            UsingHighTempSetting = false;
            EnabledUpdateButton = true;

            OnPropertyChanged("");
        }

        /// <summary>
        /// Enforces LowCritical &lt; Low and High &lt; HighCritical, plus Low &lt; High when both
        /// switches are on; equal values count as errors. Each check flags both fields of its pair
        /// so both inputs show the error. Example: Low 10 with LowCritical 10 sets LowTempError and
        /// LowCriticalTempError. A null value, from an empty or unparsed entry, changes nothing.
        /// </summary>
        public void SetTempProbeSettingError(string field, double? value)
        {
            if (value == null) return;

            switch (field)
            {
                case "LowCriticalInput":
                    LowCriticalTempSetting = value.Value;
                    LowCriticalTempError = LowTempError = LowCriticalTempSetting >= LowTempSetting;
                    break;

                case "LowInput":
                    LowTempSetting = value.Value;
                    if (LowTempSetting <= LowCriticalTempSetting) LowTempError = LowCriticalTempError = true;
                    else LowTempError = LowCriticalTempError = false;
                    if (UsingLowTempSetting == true && UsingHighTempSetting == true && LowTempSetting >= HighTempSetting)
                        LowTempTooHighError = HighTempTooLowError = true;
                    else LowTempTooHighError = HighTempTooLowError = false;
                    break;
                case "HighInput":
                    HighTempSetting = value.Value;
                    if (UsingLowTempSetting == true && UsingHighTempSetting == true && HighTempSetting <= LowTempSetting)
                        HighTempTooLowError = LowTempTooHighError = true;
                    else HighTempTooLowError = LowTempTooHighError = false;
                    if (HighTempSetting >= HighCriticalTempSetting) HighTempError = HighCriticalTempError = true;
                    else HighTempError = HighCriticalTempError = false;
                    break;

                case "HighCriticalInput":
                    HighCriticalTempSetting = value.Value;
                    HighTempError = HighCriticalTempError = HighCriticalTempSetting <= HighTempSetting;
                    break;
            }

            // Runs after the checks so a disabled side never blocks saving. The Low-versus-High
            // pair is cleared when either side is off, since that check needs both.
            if (UsingHighTempSetting == false)
            {
                HighTempError = false;
                HighCriticalTempError = false;
                HighTempTooLowError = false;
                LowTempTooHighError = false;
            }
            if (UsingLowTempSetting == false)
            {
                LowTempError = false;
                LowCriticalTempError = false;
                LowTempTooHighError = false;
                HighTempTooLowError = false;
            }

            //Updates the enabled state of the update button depending on whether there's an error found in any of the HiLo fields.
            if (LowTempError || LowCriticalTempError || HighTempError || HighCriticalTempError || LowTempTooHighError || HighTempTooLowError)
                EnabledUpdateButton = false;
            else EnabledUpdateButton = true;
            OnPropertyChanged("");
        }

        /// <summary>
        /// Any highLow other than "UsingLow" sets the high switch. Turning a side off clears its
        /// errors, then the button state is recomputed from the errors that remain.
        /// </summary>
        public void UpdateHighLowSwitch(string highLow, bool value)
        {
            if (highLow == "UsingLow") UsingLowTempSetting = value;
            else UsingHighTempSetting = value;
            if (UsingHighTempSetting == false)
            {
                HighTempError = false;
                HighCriticalTempError = false;
                HighTempTooLowError = false;
                LowTempTooHighError = false;
            }
            if (UsingLowTempSetting == false)
            {
                LowTempError = false;
                LowCriticalTempError = false;
                LowTempTooHighError = false;
                HighTempTooLowError = false;
            }

            //Updates the enabled state of the update button depending on whether there's an error found in any of the HiLo fields.
            if (LowTempError || LowCriticalTempError || HighTempError || HighCriticalTempError || LowTempTooHighError || HighTempTooLowError)
                EnabledUpdateButton = false;
            else EnabledUpdateButton = true;
            OnPropertyChanged("");
        }
        //Completes the Update command
        async Task UpdateQuickViewSetting()
        {

            // Set before the save so the page shows it as busy; setting IsBusy refreshes every
            // binding.
            IsBusy = true;
            // Creates a new QuickViewCardSettings and sets its corresponding Properties to their corresponding values.
            var updatedSettings = new QuickViewCardSettings() {
                 UserId = this.UserId,
                 GroupId = this.GroupId,
                 Area1 = SelectedArea1Field.Field,
                 Area1Unit = SelectedArea1Unit,
                 Area2 = SelectedArea2Field.Field,
                 Area2Unit = SelectedArea2Unit,
                 Area3 = SelectedArea3Field.Field,
                 Area3Unit = SelectedArea3Unit,
                 Area4 = SelectedArea4Field.Field,
                 Area4Unit = SelectedArea4Unit,
                 VesselHudDisplay = SelectedVesselHudDisplay,
                 MetricUnit = SelectedMetricUnit,
                 UsingLowTemp = UsingLowTempSetting,
                 UsingHighTemp = UsingHighTempSetting,
                 LowCriticalTemp = LowCriticalTempSetting,
                 LowTemp = LowTempSetting,
                 HighTemp = HighTempSetting,
                 HighCriticalTemp = HighCriticalTempSetting
            };

            // Saves the recently updated Settings to the back-end
            var cardSettings = await _statePersistenceService.SaveQuickViewCardSettings(updatedSettings);

            // Cleared before closing whether or not the save returned settings. A null result
            // skips the broadcast, but the view still closes. Subscribers must use the message
            // name "UpdateCardSetting" with this view model type as sender.
            IsBusy = false;

            //Using a messaging center call to let subscribers know that the card settings was updated.
            if (cardSettings != null)
                MessagingCenter.Send(this, "UpdateCardSetting", cardSettings);

            // Close this view
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
