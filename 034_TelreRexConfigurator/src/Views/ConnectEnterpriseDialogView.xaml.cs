/*
 * Code-behind for a XAML dialog whose constructor does nothing beyond loading the markup-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

public partial class ConnectEnterpriseDialogView
{
    #region Ctors

    public ConnectEnterpriseDialogView()
    {
        InitializeComponent();
    }

    #endregion
}
