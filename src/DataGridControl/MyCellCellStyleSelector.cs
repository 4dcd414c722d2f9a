/*
 * Chooses a text style for Telerik data grid cells from the read state of the row's notification.
 * Unread notifications get the Bold style, while read notifications and any other item get
 * NormalStyle. Both styles are settable properties supplied by whoever creates the selector.
 */
using SymeVex.Models;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;

namespace SymeVex.DataGridControl
{
    public class MyCellCellStyleSelector : DataGridStyleSelector

    {
        public DataGridTextCellStyle Bold { get; set; }

        public DataGridTextCellStyle NormalStyle { get; set; }

        public override DataGridStyle SelectStyle(object item, BindableObject container)
        {
            // item is expected to be the cell info; its Item is the row's data object.
            DataGridCellInfo dataGridCellInfo = (item as DataGridCellInfo);

            if (dataGridCellInfo != null)
            {
                var notification = dataGridCellInfo.Item as NotificationGridData;
                if (notification != null)
                {
                    if (!notification.IsRead)
                    {
                        return Bold;
                    }
                    else
                    {
                        return NormalStyle;
                    }
                }
            }

            // Cells whose item is not cell info, or whose row is not a notification, fall back to
            // NormalStyle.
            return NormalStyle;
        }
    }

}
