/*
 * Code-behind that only loads the events filter XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for EventsFilterView.xaml
    /// </summary>
    public partial class EventsFilterView : UserControl
    {
        public EventsFilterView()
        {
            InitializeComponent();
        }
    }
}
