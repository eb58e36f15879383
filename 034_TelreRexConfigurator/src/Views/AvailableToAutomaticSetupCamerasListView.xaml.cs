/*
 * Code-behind for a WPF view whose content comes entirely from its paired XAML markup.
 */
using System.Windows;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для AvailableToAutomaticSetupCamerasListView.xaml
    /// </summary>
    public partial class AvailableToAutomaticSetupCamerasListView
    {
        public AvailableToAutomaticSetupCamerasListView()
        {
            // Loads that markup and builds its elements.
            InitializeComponent();
        }
    }
}
