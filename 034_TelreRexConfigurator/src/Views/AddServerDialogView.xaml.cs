/*
 * Code-behind for a XAML dialog; its constructor only loads the markup-defined layout.
 */
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

public partial class AddServerDialogView
{
    #region Ctors

    public AddServerDialogView() => InitializeComponent();

    #endregion
}
