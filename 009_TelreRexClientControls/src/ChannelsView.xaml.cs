using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// The channel tree of a <see cref="TelreRex.Client.ViewModels.ChannelsViewModel"/>, found for it by the view locator.
    /// </summary>
    public partial class ChannelsView : UserControl
    {
        public ChannelsView()
        {
            InitializeComponent();
        }
    }
}
