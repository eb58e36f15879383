/*
 * Code-behind whose constructor only loads the view's XAML content.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

public partial class AnalyticsModuleRcPPEDetectorView : UserControl
{
    public AnalyticsModuleRcPPEDetectorView()
    {
        InitializeComponent();
    }
}
