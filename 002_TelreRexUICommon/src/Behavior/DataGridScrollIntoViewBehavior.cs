/*
 * Supplies the DataGrid step the scroll-into-view base calls: scroll the selected item into view.
 */
using System.Windows.Controls;

namespace TelreRex.UICommon.Behavior
{
    public class DataGridScrollIntoViewBehavior : ScrollIntoViewBehavior<DataGrid>
    {
        protected override void ScrollIntoView(DataGrid control)
        {
            control.ScrollIntoView(control.SelectedItem);
        }
    }
}
