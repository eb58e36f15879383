namespace TelreRex.Configurator.Views;

/// <summary>
/// The macro editor: its name and its steps.
/// </summary>
public partial class EditMacroDialogView
{
    public EditMacroDialogView() => InitializeComponent();
}
