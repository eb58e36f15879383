/*
 * Code-behind that loads its paired XAML view and adds one private mouse-event handler.
 */
using System.Windows;
using System.Windows.Input;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для DiscoveredOnvifCamerasListView.xaml
    /// </summary>
    public partial class DiscoveredOnvifCamerasListView
    {
        public DiscoveredOnvifCamerasListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Its signature matches MouseEventHandler, so it can be attached to mouse events.
        /// </summary>
        private void EventSetter_OnHandler(object sender, MouseEventArgs e)
        {
            
        }
    }
}
