/*
 * Picks a border style for Telerik data grid cells from notification read state. Unread
 * notifications get UnReadStyle and read ones get ReadStyle. NormalStyle is used when the cell
 * info or its row item is not a notification, so non-notification rows get a third, separate
 * style.
 */
using SymeVex.Models;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;

namespace SymeVex.DataGridControl
{
    public class MyCellDecorationStyleSelector : DataGridStyleSelector
    {
        public DataGridBorderStyle NormalStyle { get; set; }

        public DataGridBorderStyle ReadStyle { get; set; }

        public DataGridBorderStyle UnReadStyle { get; set; }

        public override DataGridStyle SelectStyle(object item, BindableObject container)
        {
            DataGridCellInfo dataGridCellInfo = (item as DataGridCellInfo);

            if (dataGridCellInfo != null)
            {
                var notification = dataGridCellInfo.Item as NotificationGridData;
                if (notification != null)
                {
                    if (!notification.IsRead)
                    {
                        return UnReadStyle;
                    }
                    else
                    {
                        return ReadStyle;
                    }
                }
            }

            return NormalStyle;
        }
    }
}
