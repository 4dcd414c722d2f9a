/*
 * The code-behind for a settings page that edits four display areas of a quick-view vessel group.
 * The constructor wraps the given group in an UpdateQuickViewSettingViewModel, binds the page to
 * it, and builds a unit label and picker for each area whose selected field is a mass, volume,
 * distance or height field. The field pickers, the unit-system switch and the set-default button
 * all rebuild through AddOrRemoveUnitField with defaultUnit true, which writes a default unit back
 * into the view model. The constructor passes false, so units already stored in the view model are
 * kept. Temperature-probe inputs and high/low switches pass their StyleId and new value to the
 * view model, and Cancel pops the modal page.
 */
using System;
using SymeVex.Models;
using SymeVex.ViewModels;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.NumericInput;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickViewSetting : ContentPage
    {
        /// <summary>
        /// Holds the same instance that is assigned to BindingContext, so the event handlers can
        /// call view-model methods without casting BindingContext.
        /// </summary>
        private UpdateQuickViewSettingViewModel ViewModel;
        public QuickViewSetting(QuickViewVesselGroup quickViewVesselGroup)
        {
            InitializeComponent();
            // The chained assignment sets both the field and the binding context. It has to come
            // before the AddOrRemoveUnitField calls below, because every branch of that method
            // reads ViewModel.
            BindingContext = ViewModel = new UpdateQuickViewSettingViewModel(quickViewVesselGroup);

            // Passing false makes each picker show the unit the view model already holds for that
            // area, rather than overwriting it with a list default when the page opens.
            AddOrRemoveUnitField("area1", false);
            AddOrRemoveUnitField("area2", false);
            AddOrRemoveUnitField("area3", false);
            AddOrRemoveUnitField("area4", false);
        }

        /// <summary>
        /// Rebuilds the unit controls for one area. The key "area1" to "area4" selects the
        /// container Area1Unit to Area4Unit and the matching SelectedAreaNField and
        /// SelectedAreaNUnit properties. The field name is lower-cased and searched for substrings
        /// in a fixed order: "mass", then "volume", then "distance" or "height". The first match
        /// chooses MassUnits, VolumeUnits or DistanceUnits. A field that matches none of these
        /// leaves the container empty, with no unit picker. A key other than the four falls through
        /// to default and changes nothing.
        /// </summary>
        public void AddOrRemoveUnitField(string areaUnit, bool defaultUnit)
        {
            switch (areaUnit)
            {
                case "area1":
                    // Clearing first means that repeated calls replace the label and picker
                    // instead of stacking new ones under the old ones. It also removes the
                    // controls when the new field no longer needs a unit.
                    Area1Unit.Children.Clear();
                    // The substring test is case-insensitive because of ToLower. A field name that
                    // contains both "mass" and "volume" takes this mass branch, because it is
                    // tested first.
                    if (ViewModel.SelectedArea1Field.Field.ToLower().Contains("mass"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };
                        
                        // When defaultUnit is true, the assignment expression stores MassUnits[0]
                        // into SelectedArea1Unit and also yields it as the picker's SelectedItem.
                        // When it is false, the stored unit is shown unchanged. If that stored
                        // unit is not in MassUnits, the picker may show no selection.
                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.MassUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea1Unit = ViewModel.MassUnits[0] :
                                ViewModel.SelectedArea1Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        // The handler is attached after the initializer sets SelectedItem, so that
                        // initial assignment does not run it. Only later changes write the picked
                        // unit back to the view model. The "as string" cast gives null if the
                        // selected item is not a string.
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            // Removes focus from the picker once a choice is made, before the view
                            // model is updated.
                            picker.Unfocus();
                            ViewModel.SelectedArea1Unit = picker.SelectedItem as string;
                        };
                        Area1Unit.Children.Add(UnitLabel);
                        Area1Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea1Field.Field.ToLower().Contains("volume"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        // Same construction as the mass branch, but the choices come from
                        // VolumeUnits and the default is index 0 of that list.
                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.VolumeUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea1Unit = ViewModel.VolumeUnits[0] :
                                ViewModel.SelectedArea1Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea1Unit = picker.SelectedItem as string;
                        };
                        Area1Unit.Children.Add(UnitLabel);
                        Area1Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea1Field.Field.ToLower().Contains("distance") || ViewModel.SelectedArea1Field.Field.ToLower().Contains("height"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };
                        // Unlike the mass and volume branches, the default here is
                        // DistanceUnits[1], the second entry, not the first. The list therefore
                        // needs at least two items when defaultUnit is true.
                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.DistanceUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea1Unit = ViewModel.DistanceUnits[1] :
                                ViewModel.SelectedArea1Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea1Unit = picker.SelectedItem as string;
                        };
                        Area1Unit.Children.Add(UnitLabel);
                        Area1Unit.Children.Add(picker);
                    }
                    break;
                // Repeats the area1 logic for the top-right area. It uses the Area2Unit container
                // and the SelectedArea2Field and SelectedArea2Unit properties, with the same
                // keyword order and default indexes.
                case "area2":
                    Area2Unit.Children.Clear();
                    if (ViewModel.SelectedArea2Field.Field.ToLower().Contains("mass"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.MassUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea2Unit = ViewModel.MassUnits[0] :
                                ViewModel.SelectedArea2Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea2Unit = picker.SelectedItem as string;
                        };
                        Area2Unit.Children.Add(UnitLabel);
                        Area2Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea2Field.Field.ToLower().Contains("volume"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.VolumeUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea2Unit = ViewModel.VolumeUnits[0] :
                                ViewModel.SelectedArea2Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea2Unit = picker.SelectedItem as string;
                        };
                        Area2Unit.Children.Add(UnitLabel);
                        Area2Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea2Field.Field.ToLower().Contains("distance") || ViewModel.SelectedArea2Field.Field.ToLower().Contains("height"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };
                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.DistanceUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea2Unit = ViewModel.DistanceUnits[1] :
                                ViewModel.SelectedArea2Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea2Unit = picker.SelectedItem as string;
                        };
                        Area2Unit.Children.Add(UnitLabel);
                        Area2Unit.Children.Add(picker);
                    }
                    break;
                // Repeats the area1 logic for the bottom-left area, using Area3Unit and the
                // SelectedArea3 properties.
                case "area3":
                    Area3Unit.Children.Clear();
                    if (ViewModel.SelectedArea3Field.Field.ToLower().Contains("mass"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.MassUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea3Unit = ViewModel.MassUnits[0] :
                                ViewModel.SelectedArea3Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea3Unit = picker.SelectedItem as string;
                        };
                        Area3Unit.Children.Add(UnitLabel);
                        Area3Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea3Field.Field.ToLower().Contains("volume"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.VolumeUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea3Unit = ViewModel.VolumeUnits[0] :
                                ViewModel.SelectedArea3Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea3Unit = picker.SelectedItem as string;
                        };
                        Area3Unit.Children.Add(UnitLabel);
                        Area3Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea3Field.Field.ToLower().Contains("distance") || ViewModel.SelectedArea3Field.Field.ToLower().Contains("height"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };
                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.DistanceUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea3Unit = ViewModel.DistanceUnits[1] :
                                ViewModel.SelectedArea3Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea3Unit = picker.SelectedItem as string;
                        };
                        Area3Unit.Children.Add(UnitLabel);
                        Area3Unit.Children.Add(picker);
                    }
                    break;
                // Repeats the area1 logic for the remaining area, using Area4Unit and the
                // SelectedArea4 properties.
                case "area4":
                    Area4Unit.Children.Clear();
                    if (ViewModel.SelectedArea4Field.Field.ToLower().Contains("mass"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.MassUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea4Unit = ViewModel.MassUnits[0] :
                                ViewModel.SelectedArea4Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea4Unit = picker.SelectedItem as string;
                        };
                        Area4Unit.Children.Add(UnitLabel);
                        Area4Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea4Field.Field.ToLower().Contains("volume"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };

                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.VolumeUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea4Unit = ViewModel.VolumeUnits[0] :
                                ViewModel.SelectedArea4Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea4Unit = picker.SelectedItem as string;
                        };
                        Area4Unit.Children.Add(UnitLabel);
                        Area4Unit.Children.Add(picker);
                    }
                    else if (ViewModel.SelectedArea4Field.Field.ToLower().Contains("distance") || ViewModel.SelectedArea4Field.Field.ToLower().Contains("height"))
                    {
                        Label UnitLabel = new Label()
                        {
                            Text = "Unit"
                        };
                        Picker picker = new Picker()
                        {
                            ItemsSource = ViewModel.DistanceUnits,
                            SelectedItem = defaultUnit ? ViewModel.SelectedArea4Unit = ViewModel.DistanceUnits[1] :
                                ViewModel.SelectedArea4Unit,
                            Title = "Select Unit",
                            FontSize = 13
                        };
                        picker.SelectedIndexChanged += (sender, e) =>
                        {
                            picker.Unfocus();
                            ViewModel.SelectedArea4Unit = picker.SelectedItem as string;
                        };
                        Area4Unit.Children.Add(UnitLabel);
                        Area4Unit.Children.Add(picker);
                    }
                    break;
                default:
                    break;
            }
            // Raises the page's PropertyChanged with the method's own name after every call,
            // including calls with an unrecognized key.
            this.OnPropertyChanged("AddOrRemoveUnitField");
        }

        /// <summary>
        /// Maps the sending field picker to an area by testing its Title, in order, for "Top Left"
        /// (area1), "Top Right" (area2) and "Bottom Left" (area3). Any other title goes to area4.
        /// Passing true resets that area's unit to the default for the newly chosen field, so a
        /// unit from the old field's list does not carry over. For example, a volume unit cannot
        /// stay selected after switching to a mass field.
        /// </summary>
        public void OnSelectedAreaFieldChange(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker.Title.Contains("Top Left"))
            {
                AddOrRemoveUnitField("area1", true);
            }
            else if (picker.Title.Contains("Top Right"))
            {
                AddOrRemoveUnitField("area2", true);
            }
            else if (picker.Title.Contains("Bottom Left"))
            {
                AddOrRemoveUnitField("area3", true);
            }
            else
            {
                AddOrRemoveUnitField("area4", true);
            }
        }

        public void OnCancel(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the pop animation
            // finishes. This only dismisses the page if it was pushed as a modal.
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// The switch's IsToggled value goes to the view model first. All four areas are then
        /// rebuilt with defaults, so each picker reads the unit lists as they stand after
        /// UnitSystemToggled has run. Each area's unit is overwritten with index 0, or index 1 for
        /// distance and height fields.
        /// </summary>
        public void UnitSystemToggle(object sender, EventArgs e)
        {
            var unitSwitch = sender as Switch;
            ViewModel.UnitSystemToggled(unitSwitch.IsToggled);
            AddOrRemoveUnitField("area1", true);
            AddOrRemoveUnitField("area2", true);
            AddOrRemoveUnitField("area3", true);
            AddOrRemoveUnitField("area4", true);
        }

        public void SetDefaultBtn_Clicked(object sender, EventArgs e)
        {
            // Fields are reset after units, and both are reset before the rebuild. The rebuild
            // chooses each area's branch from the selected field, so it must see the default
            // fields.
            ViewModel.SetDefaultUnit();
            ViewModel.SetDefaultField();
            // Because true is passed, each area's unit ends up as the list default for its field.
            // This value replaces whatever SetDefaultUnit stored for any area that shows a picker.
            // Areas whose default field matches no keyword get no picker and keep the unit
            // SetDefaultUnit set.
            AddOrRemoveUnitField("area1", true);
            AddOrRemoveUnitField("area2", true);
            AddOrRemoveUnitField("area3", true);
            AddOrRemoveUnitField("area4", true);
        }

        /// <summary>
        /// Several numeric inputs can share this handler. The input's StyleId tells the view model
        /// which probe setting changed, and the new value is passed with it.
        /// </summary>
        private void TempProbeOnValueChanged(object sender, Telerik.XamarinForms.Input.NumericInput.ValueChangedEventArgs e)
        {
            RadNumericInput numericInput = (RadNumericInput)sender;
            ViewModel.SetTempProbeSettingError(numericInput.StyleId, e.NewValue);
        }

        /// <summary>
        /// Works like the numeric handler: the switch's StyleId names the setting, and the toggle's
        /// new Value is passed to the view model.
        /// </summary>
        private void UsingHighLowTemp(object sender, ToggledEventArgs toggledEventArgs)
        {
            Switch toggleSwitch = (Switch) sender;
            ViewModel.UpdateHighLowSwitch(toggleSwitch.StyleId, toggledEventArgs.Value);
        }
    }
}
