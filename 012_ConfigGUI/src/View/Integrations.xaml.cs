using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Integrations of the server (IntegrationViewModel): access control, message broker and the plate-recognition licence server.
/// </summary>
public partial class Integrations : UserControl
{
    public Integrations() => InitializeComponent();
}
