using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for InPinView.xaml
    /// </summary>
    public partial class InPinView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML.
        /// </summary>
        public InPinView()
        {
            InitializeComponent();
        }
    }
}
