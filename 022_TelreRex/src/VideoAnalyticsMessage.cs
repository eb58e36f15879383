using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex;

/// <summary>
/// A video analytics event: the media header (key frame index, channel, time), the event type,
/// a start flag, the delta frame index and the URL-encoded description.
/// </summary>
internal sealed class VideoAnalyticsMessage : BinaryMessage
{
	public VideoAnalyticsMessage([NotNull] byte[] data) : base(data)
	{
		var reader = new BytesReader(data);
		var header = reader.Read<MediaHeader>();
		KeyFrameIndex = header.KeyFrameIndex;
		ChannelID = header.SourceNumber;
		Timestamp = header.Timestamp;
		EventType = (AnalyticsEventType)reader.ReadByte();
		IsStart = reader.ReadByte() != 0;
		DeltaFrameIndex = reader.ReadInt32();
		Description = reader.ReadString(reader.Remaining, TelreRexEncoding.Instance);
	}

	public int KeyFrameIndex { get; }

	public int ChannelID { get; }

	public DateTime Timestamp { get; }

	public AnalyticsEventType EventType { get; }

	public bool IsStart { get; }

	public int DeltaFrameIndex { get; }

	[NotNull]
	public string Description { get; }

	internal override bool ShouldBeConfirmed => true;
}

/// <summary>
/// Turns an analytics message into the packet that subscribers get, in the client's time.
/// </summary>
internal static class AnalyticsConverter
{
	public static VideoAnalyticsPacket Convert([NotNull] VideoAnalyticsMessage message, TimeSpan timeOffset)
	{
		return new VideoAnalyticsPacket
		{
			ChannelID = message.ChannelID,
			KeyFrameIdx = message.KeyFrameIndex,
			Timestamp = message.Timestamp + timeOffset,
			InitialTimestamp = message.Timestamp,
			EventType = message.EventType,
			IsStart = message.IsStart,
			DeltaFrameIndex = message.DeltaFrameIndex,
			Description = message.Description,
		};
	}
}
