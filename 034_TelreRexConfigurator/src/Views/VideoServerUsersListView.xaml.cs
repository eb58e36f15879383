/*
 * Code-behind for a XAML users list view that, each time the view becomes visible, makes the name
 * column recompute its automatic width.
 */
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace TelreRex.Configurator.Views;

/// <summary>
///     Логика взаимодействия для VideoServerUsersListView.xaml
/// </summary>
public partial class VideoServerUsersListView
{
    #region Ctors

    public VideoServerUsersListView() => InitializeComponent();

    #endregion

    #region Private members

    /// <summary>
    /// Only a change to visible triggers the reset; hiding the view, or a sender of another type,
    /// does nothing.
    /// </summary>
    private void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not VideoServerUsersListView view)
            return;

        if (view.IsVisible)
            ResetColumnSize();
    }

    private void ResetColumnSize()
    {
        var column = UserListViewNameColumn;
        // Assigning NaN to a width already NaN is no change, so the width is first pinned to its
        // rendered value; the following NaN then counts as a change and the column re-measures.
        if (double.IsNaN(column.Width))
        {
            column.Width = column.ActualWidth;
        }
        column.Width = double.NaN;
    }
    #endregion
}
