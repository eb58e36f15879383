using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Import of a configuration from a JSON file into the server (ImportConfigurationViewModel).
/// </summary>
public partial class ImportConfigurationView : UserControl
{
    public ImportConfigurationView() => InitializeComponent();
}
