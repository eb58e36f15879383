using Catel.Windows.Controls;

namespace TelreRex.MultiCamera.Views;

/// <summary>
/// The multi-camera widget's live feed: the alarms on the left, the selected alarm's events on the right.
/// </summary>
public partial class MultiCameraFeedView : UserControl
{
    public MultiCameraFeedView()
    {
        InitializeComponent();
    }
}
