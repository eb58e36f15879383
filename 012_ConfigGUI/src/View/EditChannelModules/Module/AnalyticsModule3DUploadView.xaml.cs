using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Логика взаимодействия для AnalyticsModule3DUploadView.xaml
/// </summary>
public partial class AnalyticsModule3DUploadView : UserControl
{
    /// <summary>
    /// Builds the 3D upload module view from its XAML markup.
    /// </summary>
    public AnalyticsModule3DUploadView()
    {
        InitializeComponent();
    }
}
