using System.Windows.Controls;

namespace TelreRex.MultiCamera.Views;

/// <summary>
/// The multi-camera widget's header, which the plug-in registers as its header template.
/// </summary>
public partial class MultiCameraHeaderView : UserControl
{
    public MultiCameraHeaderView()
    {
        InitializeComponent();
    }
}
