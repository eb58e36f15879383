/*
 * Code-behind for a XAML dialog; its constructor only loads the markup-defined layout.
 */
namespace TelreRex.Configurator.Views;

public partial class AddUserDialogView
{
    public AddUserDialogView() => InitializeComponent();
}
