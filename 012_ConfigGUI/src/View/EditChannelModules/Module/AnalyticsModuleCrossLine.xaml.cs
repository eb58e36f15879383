using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Логика взаимодействия для AnalyticsModuleCrossLine.xaml
/// </summary>
public partial class AnalyticsModuleCrossLine : UserControl
{
    /// <summary>
    /// Builds the line crossing module view from its XAML markup.
    /// </summary>
    public AnalyticsModuleCrossLine()
    {
        InitializeComponent();
    }
}
