/*
 * Raises an alarm on a channel. The base form sends only the channel ID, while the analytics
 * subclass adds event, start flag and key frame, plus a comment and time that are chosen by which
 * optional values are set.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public class RaiseChannelAlarmCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.RAISE_CAMALARM;
		public int ChannelID { get; }

		public RaiseChannelAlarmCommand(int channelID)
		{
			ChannelID = channelID;
		}

		protected override string GetText()
		{
			return ChannelID.ToString();
		}
	}

	public class RaiseChannelAnalyticsAlarmCommand : RaiseChannelAlarmCommand
	{
		public AnalyticsEventType EventID { get; set; }
		public bool IsStart { get; set; }
		public uint? KeyFrameIndex { get; set; }
		public string Comment { get; set; }
		public DateTime? Timestamp { get; set; }

		public RaiseChannelAnalyticsAlarmCommand(int channelID) : base(channelID)
		{
		}

		protected override string GetText()
		{
			// A missing key frame index is sent as -1.
			string keyFrameString = KeyFrameIndex.HasValue ? KeyFrameIndex.ToString() : "-1";
			int eventID = (int)EventID;
			int isStart = IsStart ? 1 : 0;
			if (Comment == null)
			{
				return $"{ChannelID} {eventID} {isStart} {keyFrameString}";
			}

			// A timestamp is appended only when there is a comment and no key frame index, so
			// channel 2, event 5, start and comment x give 2 5 1 -1 "x" followed by the time
			// index.
			if (KeyFrameIndex.HasValue || !Timestamp.HasValue)
			{
				return $"{ChannelID} {eventID} {isStart} {keyFrameString} \"{Comment}\"";
			}

			int timeIndex = TimeConverter.TimeToTimeIndex(Timestamp.Value);
			return $"{ChannelID} {eventID} {isStart} {keyFrameString} \"{Comment}\" {timeIndex}";
		}
	}
}
