/*
 * Builds text commands that raise an alarm on a channel. The plain form sends only the channel
 * number, while the analytics form appends the event type, start flag, key frame index and an
 * optional comment and time.
 */
namespace TelreRex.Messaging
{
	internal class RaiseChannelAlarmCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.RAISE_CAMALARM;

		public int ChannelID { get; }

		public RaiseChannelAlarmCommand(int channelID)
		{
			ChannelID = channelID;
		}

		protected override string GetText(int protocolVersion)
		{
			return ChannelID.ToString();
		}
	}

	internal class RaiseChannelAnalyticsAlarmCommand : RaiseChannelAlarmCommand
	{
		public AnalyticsEventType EventID { get; set; }

		public bool IsStart { get; set; }

		public uint? KeyFrameIndex { get; set; }

		public string Comment { get; set; }

		public System.DateTime? Timestamp { get; set; }

		public RaiseChannelAnalyticsAlarmCommand(int channelID) : base(channelID) { }

		/// <summary>
		/// Fields are separated by spaces, a missing key frame index is sent as -1, and the start
		/// flag is sent as 1 or 0.
		/// </summary>
		protected override string GetText(int protocolVersion)
		{
			string keyFrameIndex = KeyFrameIndex.HasValue ? KeyFrameIndex.ToString() : "-1";
			int command = (int)EventID;
			int start = IsStart ? 1 : 0;

			if (Comment == null)
			{
				return $"{ChannelID} {command} {start} {keyFrameIndex}";
			}
			// A time index is appended only when there is a comment and no key frame index. For
			// example, channel 3, event value 2, start, no index, comment x and a timestamp give 3
			// 2 1 -1 "x" followed by the time index.
			if (KeyFrameIndex.HasValue || !Timestamp.HasValue)
			{
				return $"{ChannelID} {command} {start} {keyFrameIndex} \"{Comment}\"";
			}

			var timeIndex = TelreRex.Utils.TimeConverter.TimeToTimeIndex(Timestamp.Value);
			return $"{ChannelID} {command} {start} {keyFrameIndex} \"{Comment}\" {timeIndex}";
		}
	}
}
