/*
 * Code-behind for a WPF user control adding no logic; its constructor only builds the
 * XAML-declared controls.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module
{
    /// <summary>
    /// Логика взаимодействия для AnalyticsModuleCommon.xaml
    /// </summary>
    public partial class AnalyticsModuleCommon : UserControl
    {
        public AnalyticsModuleCommon()
        {
            InitializeComponent();
        }
    }
}
