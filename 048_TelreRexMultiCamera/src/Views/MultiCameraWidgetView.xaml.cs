using Catel.Windows.Controls;

namespace TelreRex.MultiCamera.Views;

/// <summary>
/// The multi-camera widget's content, which the plug-in registers as its content template.
/// </summary>
public partial class MultiCameraWidgetView : UserControl
{
    public MultiCameraWidgetView()
    {
        InitializeComponent();
    }
}
