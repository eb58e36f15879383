/*
 * Code-behind for a WPF user control with no logic of its own beyond building its XAML layout.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module
{
    /// <summary>
    /// Логика взаимодействия для AnalyticsModuleCoverallsControl.xaml
    /// </summary>
    public partial class AnalyticsModuleCoverallsControl : UserControl
    {
        public AnalyticsModuleCoverallsControl()
        {
            InitializeComponent();
        }
    }
}
