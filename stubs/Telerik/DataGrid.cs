// Stand-in for Telerik UI for Xamarin: DataGrid (RadDataGrid, columns, cell styles and selectors, selection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Telerik.XamarinForms.Common.Data;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    public enum DataGridSelectionMode { None, Single, Multiple }
    public enum DataGridSelectionUnit { Row, Cell }

    public class RadDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Prop.Of<RadDataGrid, object>(nameof(ItemsSource));

        private readonly List<object> selectedItems = new List<object>();

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool AutoGenerateColumns { get; set; } = true;
        public DataGridSelectionMode SelectionMode { get; set; } = DataGridSelectionMode.Single;
        public DataGridSelectionUnit SelectionUnit { get; set; }
        public IList<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        public IList<SortDescriptorBase> SortDescriptors { get; } = new ObservableCollection<SortDescriptorBase>();
        public IReadOnlyList<object> SelectedItems => selectedItems;

        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;

        // The rows as shown: ItemsSource sorted by the SortDescriptors.
        public IEnumerable<object> Rows()
        {
            if (!(ItemsSource is IEnumerable source)) return Enumerable.Empty<object>();
            IEnumerable<object> rows = source.Cast<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (PropertySortDescriptor descriptor in SortDescriptors.OfType<PropertySortDescriptor>())
            {
                Func<object, object> key = item => ReadProperty(item, descriptor.PropertyName);
                bool descending = descriptor.SortOrder == SortOrder.Descending;
                if (sorted == null)
                    sorted = descending ? rows.OrderByDescending(key, Comparer<object>.Default) : rows.OrderBy(key, Comparer<object>.Default);
                else
                    sorted = descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default);
            }
            return (sorted ?? rows).ToList();
        }

        // The cell's value formatted by the column (CellContentFormat when set).
        public string CellText(object item, DataGridColumn column)
        {
            var typed = column as DataGridTypedColumn;
            object value = ReadProperty(item, typed?.PropertyName);
            if (value == null) return string.Empty;
            if (!string.IsNullOrEmpty(typed.CellContentFormat))
                return string.Format(typed.CellContentFormat, value);
            return value.ToString();
        }

        // The styles the column's selectors choose for a cell, as the grid asks them when it draws the row.
        public (DataGridStyle Decoration, DataGridStyle Content) CellStyle(object item, DataGridColumn column)
        {
            var info = new DataGridCellInfo(item, column);
            DataGridStyle decoration = column.CellDecorationStyleSelector?.SelectStyle(info, this);
            DataGridStyle content = (column as DataGridTypedColumn)?.CellContentStyleSelector?.SelectStyle(info, this);
            return (decoration, content);
        }

        // What a tap on a row does: selects it (single selection) and raises SelectionChanged.
        public void SelectItem(object item)
        {
            if (SelectionMode == DataGridSelectionMode.None) return;
            if (selectedItems.Count == 1 && Equals(selectedItems[0], item)) return;
            List<object> removed = SelectionMode == DataGridSelectionMode.Single ? selectedItems.ToList() : new List<object>();
            if (SelectionMode == DataGridSelectionMode.Single) selectedItems.Clear();
            selectedItems.Add(item);
            SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs(new[] { item }, removed));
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
        public DataGridSelectionChangedEventArgs(IEnumerable<object> addedItems, IEnumerable<object> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IEnumerable<object> AddedItems { get; }
        public IEnumerable<object> RemovedItems { get; }
    }

    public abstract class DataGridColumn : BindableObject
    {
        public string HeaderText { get; set; }
        public DataGridStyleSelector CellDecorationStyleSelector { get; set; }
    }

    public abstract class DataGridTypedColumn : DataGridColumn
    {
        public string PropertyName { get; set; }
        public string CellContentFormat { get; set; }
        public DataGridStyleSelector CellContentStyleSelector { get; set; }
    }

    public class DataGridTextColumn : DataGridTypedColumn
    {
    }

    public class DataGridDateColumn : DataGridTypedColumn
    {
    }

    public class DataGridCellInfo
    {
        public DataGridCellInfo(object item, DataGridColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }
        public DataGridColumn Column { get; }
    }

    public class DataGridStyleSelector
    {
        public virtual DataGridStyle SelectStyle(object item, BindableObject container)
        {
            return null;
        }
    }

    public abstract class DataGridStyle : BindableObject
    {
    }

    public class DataGridTextCellStyle : DataGridStyle
    {
        public FontAttributes FontAttributes { get; set; }
        public Color TextColor { get; set; }
        public Color SelectedTextColor { get; set; }
    }

    public class DataGridBorderStyle : DataGridStyle
    {
        public Color BackgroundColor { get; set; }
    }
}
