using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// About the program and the server (AboutViewModel).
/// </summary>
public partial class AboutView : UserControl
{
    public AboutView() => InitializeComponent();
}
