using TelreRex.UICommon;

namespace TelreRex.Client.Views;

/// <summary>
/// The main window: one on each monitor that shows one (WindowManager), with the workspace of its
/// SurveillanceViewModel.
/// </summary>
public partial class SurveillanceWindow : MahAppsWindow
{
    public SurveillanceWindow()
    {
        InitializeComponent();
    }
}
