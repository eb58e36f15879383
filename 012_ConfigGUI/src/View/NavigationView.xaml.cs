using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The frame of the pages: each page is shown as its content.
/// </summary>
public partial class NavigationView : UserControl
{
    public NavigationView() => InitializeComponent();
}
