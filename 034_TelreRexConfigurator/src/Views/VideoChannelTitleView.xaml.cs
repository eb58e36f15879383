/*
 * Code-behind for a WPF user control whose visual content comes entirely from its markup.
 */
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for VideoChannelTitleView.xaml
    /// </summary>
    public partial class VideoChannelTitleView : UserControl
    {
        public VideoChannelTitleView()
        {
            InitializeComponent();
        }
    }
}
