using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Export of the server's configuration to a JSON file (ExportConfigurationViewModel).
/// </summary>
public partial class ExportConfigurationView : UserControl
{
    public ExportConfigurationView() => InitializeComponent();
}
