/*
 * Ties a grid cell view model to the server channel found for its marker and to an optional
 * player. The channel is looked up at construction and again on each RefreshEnabledState call.
 * IsEnabled needs both a marker and a found channel.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models
{
	public class GridCellConfig
	{
		public VideoCellBaseViewModel TargetCell { get;  }

		public IServerChannel Channel { get; private set; }

		public Marker Marker => TargetCell.Marker;

		public bool IsEnabled => Marker != null && Channel != null;

		public IVideoPlayer Player { get; set; }

		public GridCellConfig (VideoCellBaseViewModel targetCell, IChannelsProvider channelsProvider)
		{
			TargetCell = targetCell ?? throw new ArgumentNullException(nameof(targetCell));
			if (channelsProvider == null)
				throw new ArgumentNullException(nameof(channelsProvider));

			this.RefreshEnabledState(channelsProvider);
		}

		public void RefreshEnabledState(IChannelsProvider channelsProvider)
		{
			if (channelsProvider == null)
				throw new ArgumentNullException(nameof(channelsProvider));

			// When there is no marker, the previous Channel is left as it is rather than cleared.
			if (Marker == null)
				return;
			Channel = channelsProvider.FindAnyChannel(Marker);
		}

		public bool IsDuplicateCell(GridCellConfig cellConfig)
		{
			if (cellConfig == null)
				throw new ArgumentNullException(nameof(cellConfig));

			// Two cells without markers are never duplicates.
			return Marker != null && Marker == cellConfig.Marker;
		}

		public bool ChannelMatch(IServerChannel channel)
		{
			if (channel == null)
				throw new ArgumentNullException(nameof(channel));

			// A marker matches if it equals either the channel's marker or its unique marker.
			if (Marker == null)
				return false;
			if (Marker == channel.Marker)
				return true;
			if (Marker == channel.UniqueMarker)
				return true;
			return false;
		}

		public bool CellViewModelMatch(VideoCellBaseViewModel cellViewModel)
		{
			return cellViewModel != null && cellViewModel == TargetCell;
		}
	}
}
