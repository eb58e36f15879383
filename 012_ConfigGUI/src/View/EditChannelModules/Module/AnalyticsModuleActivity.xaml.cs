using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Логика взаимодействия для AnalyticsModuleActivity.xaml
/// </summary>
public partial class AnalyticsModuleActivity : UserControl
{
    /// <summary>
    /// Builds the activity module view purely from its XAML markup.
    /// </summary>
    public AnalyticsModuleActivity()
    {
        InitializeComponent();
    }
}
