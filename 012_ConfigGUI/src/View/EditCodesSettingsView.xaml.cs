using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Codes alarm rules (EditCodesSettingsViewModel): its rules and groups, with their add, edit and delete commands.
/// </summary>
public partial class EditCodesSettingsView : UserControl
{
    public EditCodesSettingsView() => InitializeComponent();
}
