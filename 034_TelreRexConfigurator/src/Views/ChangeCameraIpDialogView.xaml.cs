/*
 * Code-behind for a dialog view whose content is defined entirely in its paired XAML.
 */
using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для ChangeCameraIpDialogView.xaml
    /// </summary>
    public partial class ChangeCameraIpDialogView
    {
        public ChangeCameraIpDialogView()
        {
            // Creates the markup's elements when the view is constructed.
            InitializeComponent();
        }
    }
}
