using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;
using TelreRex.Client.VirtualTree.ViewCollections;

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

        /// <summary>
        /// A channel row's tooltip has the view model play the row's channel; other rows, and a channel
        /// the view model shows no player for (disabled, no live video), show none.
        /// </summary>
        private void OnRowToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: IValueDecorator<object> { Value: TreeChannelViewModel row } } && DataContext is ChannelsViewModel viewModel)
            {
                viewModel.TooltipOpenCommand.Execute(row.Channel);
                e.Handled = viewModel.SinglePlayerViewModel == null;
            }
            else
                e.Handled = true;
        }
    }
}
