/*
 * Code-behind for a WPF user control that only loads its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Логика взаимодействия для AnalyticsModuleAutoPlateCoreView.xaml
/// </summary>
public partial class AnalyticsModuleAutoPlateCoreView : UserControl
{
    public AnalyticsModuleAutoPlateCoreView()
    {
        InitializeComponent();
    }
}
