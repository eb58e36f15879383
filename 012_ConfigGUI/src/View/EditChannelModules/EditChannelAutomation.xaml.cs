/*
 * Code-behind for a WPF user control that adds no logic of its own and only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace ConfigGUI.View.EditChannelModules
{
    /// <summary>
    /// Логика взаимодействия для EditChannelAutomation.xaml
    /// </summary>
    public partial class EditChannelAutomation : UserControl
    {
        public EditChannelAutomation()
        {
            InitializeComponent();
        }
    }
}
