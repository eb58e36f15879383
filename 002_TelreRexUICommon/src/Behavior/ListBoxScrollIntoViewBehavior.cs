/*
 * Supplies the ListBox step the scroll-into-view base calls: scroll the selected item into view.
 */
using System.Windows.Controls;

namespace TelreRex.UICommon.Behavior
{
    public class ListBoxScrollIntoViewBehavior : ScrollIntoViewBehavior<ListBox>
    {
        protected override void ScrollIntoView(ListBox control)
        {
            control.ScrollIntoView(control.SelectedItem);
        }
    }
}
