/*
 * Code-behind for a XAML list view whose constructor does nothing beyond loading the
 * markup-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace TelreRex.Configurator.Views;

public partial class ManyServersUsersListView
{
    #region Ctors

    public ManyServersUsersListView() => InitializeComponent();

    #endregion
}
