/*
 * Lets the user pick vessels and request fresh sensor readings for them. SelectedItems and
 * SelectAllChecked keep each other in step. Toggling select-all fills or clears the selection,
 * while adding or removing items sets select-all to true, false or null for a partial selection.
 * isInternalCheckChanged stops that update from changing the selection again. Pushing turns every
 * selected vessel's distance and temperature-cable sensors into NewReadingRequest entries and
 * sends them to the reading service in one call.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.Vessel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SymeVex.ViewModels
{
    public class PushReadingViewModel : BaseViewModel
    {
        #region Fields
        private readonly IReadingService _readingService;
        /// <summary>
        /// Assigned through SelectedItems, which also moves the change handler onto it.
        /// </summary>
        private ObservableCollection<object> selectedItems;

        /// <summary>
        /// True while the collection handler writes SelectAllChecked, so the setter only stores the
        /// new state and leaves the selection alone.
        /// </summary>
        bool isInternalCheckChanged;
        /// <summary>
        /// Three states: true when all vessels are selected, false when none are, and null when
        /// some are.
        /// </summary>
        bool? selectAllChecked = false;
        #endregion

        #region Constructors
        public PushReadingViewModel(List<Vessel> vessels)
        {
            Vessels = vessels;
            OnPropertyChanged();
            SelectAllCommand = new Command<object>(OnSelectAllCommandExecute);
            _readingService = DependencyService.Get<IReadingService>();
        }
        #endregion

        #region Command

        public System.Windows.Input.ICommand SelectAllCommand { get; set; }
        #endregion

        #region Properties
        public List<Vessel> Vessels { get; set; }

        /// <summary>
        /// Recomputed from the selection count on each read; writes are ignored.
        /// </summary>
        public bool EnablePushButton { get => selectedItems.Count != 0; set { } }

        public ObservableCollection<object> SelectedItems
        {
            get
            {
                return this.selectedItems;
            }

            set
            {
                // Unhooks the handler from the old collection and hooks it to the new one, so only
                // the current selection drives the select-all state.
                if (this.selectedItems != value)
                {
                    if (this.selectedItems != null)
                        this.selectedItems.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnSelectedItemsCollectionChanged);

                    this.selectedItems = value;

                    if (this.selectedItems != null)
                        this.selectedItems.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnSelectedItemsCollectionChanged);

                    OnPropertyChanged();
                }
            }
        }

        public bool? SelectAllChecked
        {
            get
            {
                return this.selectAllChecked;
            }
            set
            {
                // Equal values are ignored, so repeated writes from the handler do nothing.
                if (this.selectAllChecked != value)
                {
                    this.selectAllChecked = value;
                    if (!this.isInternalCheckChanged)
                    {
                        if (this.selectAllChecked != null)
                        {
                            if ((bool)selectAllChecked)
                            {
                                // Only vessels not yet selected are added, and each Add triggers
                                // the handler. With 3 vessels and none selected, the state goes
                                // null, null, then true as the counts become equal.
                                foreach (var vessel in this.Vessels)
                                {
                                    if (!this.SelectedItems.Contains(vessel))
                                    {
                                        this.SelectedItems.Add(vessel);
                                    }
                                }
                            }
                            else
                            {
                                // Clear raises a Reset action, which the handler does not handle,
                                // so the stored false stands.
                                this.SelectedItems.Clear();
                            }
                        }
                    }

                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A partial (null) state becomes false, which clears the selection; true and false simply
        /// flip.
        /// </summary>
        void OnSelectAllCommandExecute(object obj)
        {
            if (selectAllChecked == null)
            {
                SelectAllChecked = false;
            }
            else
            {
                SelectAllChecked = !(bool)selectAllChecked;
            }
        }

        public async Task OnPushReadingCommandExecute()
        {
            if (selectedItems == null)
            {
                return;
            }

            var newReadingRequests = new List<NewReadingRequest>();

            // Each selected item is cast to Vessel, so the selection must hold only vessels.
            foreach (Vessel vessel in selectedItems)
            {
                if (vessel.DistanceSensors != null && vessel.DistanceSensors.Count != 0)
                {
                    foreach (var sensor in vessel.DistanceSensors)
                    {
                        // A gateway with both ids gives two requests per sensor: one keyed by
                        // DigiDeviceId with DigiSensorName, and one keyed by RemoteItDeviceId with
                        // SensorName.
                        if (sensor.Gateway.DigiDeviceId != null)
                        {
                            newReadingRequests.Add(new NewReadingRequest
                            {
                                DigiDeviceId = sensor.Gateway.DigiDeviceId,
                                DigiSensorName = sensor.SensorName
                            });
                        }
                        if (sensor.Gateway.RemoteItDeviceId != null)
                        {
                            newReadingRequests.Add(new NewReadingRequest
                            {
                                RemoteItId = sensor.Gateway.RemoteItDeviceId,
                                SensorName = sensor.SensorName
                            });
                        }                        
                    }
                }

                if (vessel.TempCableSensors != null && vessel.TempCableSensors.Count != 0)
                {
                    // Each temperature-cable sensor adds one request keyed by RemoteItDeviceId,
                    // without a null check on that id.
                    newReadingRequests.AddRange(vessel.TempCableSensors.Select(tempCableSensor => new NewReadingRequest
                    {
                        RemoteItId = tempCableSensor.Gateway.RemoteItDeviceId,
                        SensorName = tempCableSensor.SensorName
                    }));
                }
            }

            // Skips the service call when no sensor produced a request.
            if (newReadingRequests.Count != 0)
            {
                await _readingService.NewReadingRequest(newReadingRequests);
            }
        }
        #endregion

        #region Event handling

        void OnSelectedItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // After an add, a selection covering all vessels sets true and anything less sets
                // null; for example, 2 of 3 gives null.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    this.isInternalCheckChanged = true;
                    if (this.SelectedItems.Count == Vessels.Count)
                        this.SelectAllChecked = true;
                    else
                        this.SelectAllChecked = null;
                    this.isInternalCheckChanged = false;
                    break;
                // After a remove, an empty selection sets false and anything else sets null.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    this.isInternalCheckChanged = true;
                    if (this.SelectedItems.Count == 0)
                        this.SelectAllChecked = false;
                    else
                        this.SelectAllChecked = null;
                    this.isInternalCheckChanged = false;
                    break;
            }
        }
        #endregion
    }
}
