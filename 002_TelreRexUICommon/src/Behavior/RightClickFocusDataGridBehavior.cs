/*
 * On right mouse release in a DataGrid, focuses the cell under the pointer and selects that cell's
 * row item, so a right click selects like a left click. The handler walks visual parents from the
 * hit element up to a cell, then on to its row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public class RightClickFocusDataGridBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
                AssociatedObject.PreviewMouseRightButtonUp += AssociatedObject_PreviewMouseRightButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObject_PreviewMouseRightButtonUp;
        }

        /// <summary>
        /// Returns the nearest TreeViewItem ancestor in the visual tree, or null if there is none.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }


        private static void AssociatedObject_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            // The walk stops at sources that are not Visual, such as text content elements,
            // because VisualTreeHelper.GetParent accepts only visual objects. Those sources, and
            // releases outside any cell, end with dep set to null.
            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = dep is Visual ? VisualTreeHelper.GetParent(dep) : null;
            }

            // No cell lies under the pointer, so the event is left unhandled and the selection is
            // unchanged.
            if (dep == null)
            {
                e.Handled = false;
                return;
            }

            if (dep is DataGridCell)
            {
                DataGridCell cell = dep as DataGridCell;

                // navigate further up the tree to find the row
                while ((dep != null) && !(dep is DataGridRow))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                // The selection is set through the grid's SelectedItem using the row's
                // DataContext, so it follows the bound data item rather than the row container. If
                // no row ancestor is found, only the cell receives focus.
                DataGridRow row = dep as DataGridRow;

                // try to focus on the cell regardless of the IsKeyboardFocusWithin flag.
                cell.Focus();

                // select the row
                if (row != null)
                    ((DataGrid)sender).SelectedItem = row.DataContext;
            }
        }
    }
}
