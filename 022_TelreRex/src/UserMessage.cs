using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex;

/// <summary>
/// A message that a client stored on the server (STORE_MSG) and the server hands back: the media
/// header, then version, message type and source index bytes, then the text.
/// </summary>
internal sealed class UserMessage : BinaryMessage
{
	public enum MessageTypeId
	{
		SnapshotTaken
	}

	public UserMessage([NotNull] byte[] data) : base(data)
	{
		var reader = new BytesReader(data);
		var header = reader.Read<MediaHeader>();
		Timestamp = header.Timestamp;
		Version = reader.ReadByte();
		MessageType = reader.ReadByte();
		SourceIndex = reader.ReadByte();
		Message = reader.ReadString(reader.Remaining, TelreRexEncoding.Instance);
	}

	public DateTime Timestamp { get; }

	public int Version { get; }

	public int MessageType { get; }

	public int SourceIndex { get; }

	public string Message { get; }

	internal override bool ShouldBeConfirmed => true;
}
