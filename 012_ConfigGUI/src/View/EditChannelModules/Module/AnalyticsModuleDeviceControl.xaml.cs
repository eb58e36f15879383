/*
 * Code-behind for a WPF user control that only builds the controls declared in its XAML markup.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module
{
    /// <summary>
    /// Логика взаимодействия для AnalyticsModuleDeviceControl.xaml
    /// </summary>
    public partial class AnalyticsModuleDeviceControl : UserControl
    {
        public AnalyticsModuleDeviceControl()
        {
            InitializeComponent();
        }
    }
}
