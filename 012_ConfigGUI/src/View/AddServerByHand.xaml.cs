using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// Adding or editing a server by hand (AddServerByHandViewModel).
/// </summary>
public partial class AddServerByHand : UserControl
{
    public AddServerByHand() => InitializeComponent();
}
