/*
 * Code-behind for a plain WPF user control whose content is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for ManyChannelsTitleView.xaml
    /// </summary>
    public partial class ManyChannelsTitleView : UserControl
    {
        public ManyChannelsTitleView()
        {
            InitializeComponent();
        }
    }
}
