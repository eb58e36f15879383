using Catel.Windows.Controls;

namespace TelreRex.MultiCamera.Views;

/// <summary>
/// The multi-camera widget in edit mode: the class-counting conditions, the feed's conditions, schedule and size.
/// </summary>
public partial class MultiCameraSettingsView : UserControl
{
    public MultiCameraSettingsView()
    {
        InitializeComponent();
    }
}
