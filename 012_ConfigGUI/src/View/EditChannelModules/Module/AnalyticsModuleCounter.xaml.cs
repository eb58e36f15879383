/*
 * Code-behind for a WPF user control whose only work is loading its XAML layout in the
 * constructor.
 */
using System.Windows.Controls;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Логика взаимодействия для AnalyticsModuleCounter.xaml
/// </summary>
public partial class AnalyticsModuleCounter : UserControl
{
    public AnalyticsModuleCounter()
    {
        InitializeComponent();
    }
}
