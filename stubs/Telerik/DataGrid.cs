// Stand-in for Telerik UI for Xamarin: DataGrid (RadDataGrid, columns, cell styles and selectors, selection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.XamarinForms.Common.Data;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    /// <summary>
    /// Keeps grid settings as plain properties and draws nothing. Rows, CellText, CellContentStyle
    /// and SelectItem use reflection over ItemsSource to give the shown rows, a cell's text, the
    /// style a column's selector picks, and the effect of tapping a row in single selection.
    /// </summary>
    public enum DataGridSelectionMode { Single }
    public enum DataGridSelectionUnit { Row }

    public class RadDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Prop.Of<RadDataGrid, object>(nameof(ItemsSource));

        private readonly List<object> selectedItems = new List<object>();

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool AutoGenerateColumns { get; set; }
        public DataGridSelectionMode SelectionMode { get; set; }
        public DataGridSelectionUnit SelectionUnit { get; set; }
        public IList<DataGridColumn> Columns { get; } = new List<DataGridColumn>();
        public IList<PropertySortDescriptor> SortDescriptors { get; } = new List<PropertySortDescriptor>();
        public IReadOnlyList<object> SelectedItems => selectedItems;

        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;

        // The rows as shown: ItemsSource sorted by the SortDescriptors (all descending).
        public IEnumerable<object> Rows()
        {
            if (!(ItemsSource is IEnumerable source)) return Enumerable.Empty<object>();
            IEnumerable<object> rows = source.Cast<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (PropertySortDescriptor descriptor in SortDescriptors)
            {
                Func<object, object> key = item => ReadProperty(item, descriptor.PropertyName);
                // Every descriptor sorts descending here, whatever its SortOrder says, whereas
                // Telerik sorts by each descriptor's own SortOrder.
                sorted = sorted == null ? rows.OrderByDescending(key, Comparer<object>.Default) : sorted.ThenByDescending(key, Comparer<object>.Default);
            }
            return (sorted ?? rows).ToList();
        }

        // The cell's value as text.
        public string CellText(object item, DataGridColumn column)
        {
            // CellContentFormat is ignored here and the raw ToString is returned, while Telerik
            // formats the cell text with the column's CellContentFormat.
            return ReadProperty(item, column.PropertyName)?.ToString() ?? string.Empty;
        }

        // The style the column's content selector picks for a cell, as the grid asks it when it draws the cell.
        public DataGridStyle CellContentStyle(object item, DataGridColumn column)
        {
            return column.CellContentStyleSelector?.SelectStyle(new DataGridCellInfo(item), this);
        }

        // What a tap on a row does: selects it (single selection) and raises SelectionChanged.
        public void SelectItem(object item)
        {
            if (selectedItems.Count == 1 && Equals(selectedItems[0], item)) return;
            selectedItems.Clear();
            selectedItems.Add(item);
            SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs(new[] { item }));
        }

        private static object ReadProperty(object item, string propertyName)
        {
            if (item == null || string.IsNullOrEmpty(propertyName)) return null;
            PropertyInfo property = item.GetType().GetProperty(propertyName);
            return property?.GetValue(item);
        }
    }

    public class DataGridSelectionChangedEventArgs : EventArgs
    {
        public DataGridSelectionChangedEventArgs(IEnumerable<object> addedItems)
        {
            AddedItems = addedItems;
        }

        public IEnumerable<object> AddedItems { get; }
    }

    public abstract class DataGridColumn
    {
        public string PropertyName { get; set; }
        public string HeaderText { get; set; }
        public string CellContentFormat { get; set; }
        public DataGridStyleSelector CellDecorationStyleSelector { get; set; }
        public DataGridStyleSelector CellContentStyleSelector { get; set; }
    }

    public class DataGridTextColumn : DataGridColumn
    {
    }

    public class DataGridDateColumn : DataGridColumn
    {
    }

    // What Telerik passes a style selector for a cell; the app's selectors test for it and read Item.
    public class DataGridCellInfo
    {
        internal DataGridCellInfo(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class DataGridStyleSelector
    {
        public virtual DataGridStyle SelectStyle(object item, BindableObject container)
        {
            return null;
        }
    }

    public abstract class DataGridStyle
    {
    }

    public class DataGridTextCellStyle : DataGridStyle
    {
        public FontAttributes FontAttributes { get; set; }
        public Color SelectedTextColor { get; set; }
    }

    public class DataGridBorderStyle : DataGridStyle
    {
        public Color BackgroundColor { get; set; }
    }
}
