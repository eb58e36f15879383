using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Helpers;
using TelreRex.Client.SDK;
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
            GongSolutions.Wpf.DragDrop.DragDrop.SetDragHandler(Channels, new ChannelDragSource());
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

        /// <summary>
        /// A channel row drags its channel, which the channel drop targets (video panels, alarm rules, feeds'
        /// settings, reports) take as a copy (the tree itself takes no channel back); the other rows start no drag.
        /// </summary>
        private sealed class ChannelDragSource : DragSourceBase<IServerChannel>
        {
            protected override bool CanStartDrag(IDragInfo dragInfo) => CreateDragDataTemplated(dragInfo) != null;

            protected override IServerChannel CreateDragDataTemplated(IDragInfo dragInfo)
                => (dragInfo.SourceItem as IValueDecorator<object>)?.Value is TreeChannelViewModel row ? row.Channel : null;
        }
    }
}
