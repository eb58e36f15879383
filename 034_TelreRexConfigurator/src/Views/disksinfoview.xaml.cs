/*
 * Code-behind for a Catel UserControl; its constructor only loads the layout declared in the
 * matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TelreRex.Configurator.Views
{
    public partial class DisksInfoView : Catel.Windows.Controls.UserControl
    {
        public DisksInfoView() : base()
        {
            InitializeComponent();
        }
    }
}
