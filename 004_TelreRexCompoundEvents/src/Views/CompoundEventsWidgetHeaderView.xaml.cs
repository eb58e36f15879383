/*
 * Code-behind for the widget header, a plain WPF user control that the plugin registers as the
 * header template.
 */
using System.Windows.Controls;

namespace TelreRex.CompoundEvents.Views
{
    /// <summary>
    /// Логика взаимодействия для CompoundEventsWidgetHeaderView.xaml
    /// </summary>
    public partial class CompoundEventsWidgetHeaderView : UserControl
    {
        public CompoundEventsWidgetHeaderView()
        {
            InitializeComponent();
        }
    }
}
