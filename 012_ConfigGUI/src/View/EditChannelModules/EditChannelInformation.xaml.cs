/*
 * Code-behind for a WPF user control with no logic of its own; the constructor only loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace ConfigGUI.View.EditChannelModules
{
    /// <summary>
    /// Логика взаимодействия для EditChannelInformation.xaml
    /// </summary>
    public partial class EditChannelInformation : UserControl
    {
        public EditChannelInformation()
        {
            InitializeComponent();
        }
    }
}
