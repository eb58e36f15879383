/*
 * Code-behind for the widget content, a Catel user control that the plugin registers as the
 * content template.
 */
using Catel.Windows.Controls;

namespace TelreRex.CompoundEvents.Views
{
    /// <summary>
    /// Логика взаимодействия для CompoundEventsWidgetView.xaml
    /// </summary>
    public partial class CompoundEventsWidgetView : UserControl
    {
        public CompoundEventsWidgetView()
        {
            InitializeComponent();
        }
    }
}
