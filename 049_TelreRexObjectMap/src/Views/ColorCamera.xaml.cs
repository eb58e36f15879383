using System.Windows;
using System.Windows.Controls;

namespace TelreRex.ObjectMap.Views
{
    /// <summary>
    /// Interaction logic for ColorCamera.xaml
    /// </summary>
    public partial class ColorCamera : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this control keeps no state in code.
        /// </summary>
        public ColorCamera()
        {
            InitializeComponent();
        }
    }
}
