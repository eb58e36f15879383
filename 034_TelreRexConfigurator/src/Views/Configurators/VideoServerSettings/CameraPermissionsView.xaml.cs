/*
 * Code-behind for a user control that only loads its XAML in the constructor and adds no
 * behaviour.
 */
using System.Windows.Controls;

namespace TelreRex.Configurator.Views.Configurators.VideoServerSettings
{
    /// <summary>
    /// Логика взаимодействия для CameraPermissionsView.xaml
    /// </summary>
    public partial class CameraPermissionsView : UserControl
    {
        public CameraPermissionsView()
        {
            InitializeComponent();
        }
    }
}
