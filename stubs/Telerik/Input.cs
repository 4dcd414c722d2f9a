// Stand-in for Telerik UI for Xamarin: Input (RadNumericInput with its ValueChangedEventArgs, RadComboBox).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public enum ComboBoxSelectionMode { Multiple }

    public class RadNumericInput : View
    {
        public static readonly BindableProperty ValueProperty = Prop.Of<RadNumericInput, double?>(nameof(Value), null, BindingMode.TwoWay,
            (bindable, oldValue, newValue) => ((RadNumericInput)bindable).ValueChanged?.Invoke(bindable,
                new NumericInput.ValueChangedEventArgs((double?)newValue)));
        public static readonly BindableProperty MinimumProperty = Prop.Of<RadNumericInput, double>(nameof(Minimum), double.MinValue);
        public static readonly BindableProperty MaximumProperty = Prop.Of<RadNumericInput, double>(nameof(Maximum), double.MaxValue);

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public string IncreaseButtonText { get; set; }
        public string DecreaseButtonText { get; set; }

        public event EventHandler<NumericInput.ValueChangedEventArgs> ValueChanged;
    }

    public class RadComboBox : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Prop.Of<RadComboBox, IEnumerable>(nameof(ItemsSource));

        // Two-way. The combo starts with its own collection; when a binding brings null (the view model has none yet),
        // a new collection is set once the BindingContext has been applied, which pushes it to the view model's
        // property; the combo then edits whatever collection SelectedItems holds as items are chosen.
        public static readonly BindableProperty SelectedItemsProperty = Prop.Of<RadComboBox, ObservableCollection<object>>(nameof(SelectedItems), null, BindingMode.TwoWay);

        public RadComboBox()
        {
            SelectedItems = new ObservableCollection<object>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (SelectedItems == null)
                SelectedItems = new ObservableCollection<object>();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<object> SelectedItems
        {
            get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public ComboBoxSelectionMode SelectionMode { get; set; }
        public bool IsDropDownClosedOnSelection { get; set; }
        public string DisplayMemberPath { get; set; }
        public string Placeholder { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate SelectedItemTemplate { get; set; }
        public double DropDownHeight { get; set; }
        private DataTemplate headerTemplate;

        public DataTemplate HeaderTemplate
        {
            get => headerTemplate;
            set
            {
                headerTemplate = value;
                View old = Header;
                Header = value?.CreateContent() as View;
                Prop.Adopt(this, old, Header);
            }
        }

        // The drop-down's header, built from HeaderTemplate on the combo's BindingContext (the screen shows it with the items).
        public View Header { get; private set; }

        public override IEnumerable<Element> LogicalChildren => Prop.Children(Header);

        // The text shown for an item: its DisplayMemberPath property, else ToString().
        public string DisplayText(object item)
        {
            if (item == null) return string.Empty;
            if (string.IsNullOrEmpty(DisplayMemberPath)) return item.ToString();
            PropertyInfo property = item.GetType().GetProperty(DisplayMemberPath);
            return property?.GetValue(item)?.ToString() ?? string.Empty;
        }
    }
}

namespace Telerik.XamarinForms.Input.NumericInput
{
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double? newValue)
        {
            NewValue = newValue;
        }

        public double? NewValue { get; }
    }
}
