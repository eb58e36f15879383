/*
 * Base for commands sent as text: a subclass gives a command code and text for each protocol
 * version, and Serialize encodes the text after the shared magic, type and length header.
 */
using TelreRex.Utils;

namespace TelreRex.Messaging
{
	internal abstract class StringCommand : ISerializableCommand
	{
		internal abstract StringCommands Command { get; }

		protected abstract string GetText(int protocolVersion);

		public byte[] Serialize(int protocolVersion)
		{
			var text = GetText(protocolVersion);
			// The length is the command byte plus the encoded byte count, which can differ from
			// the character count.
			var dataLength = 1 + TelreRexEncoding.Instance.GetByteCount(text);

			var result = new byte[PacketConsts.HeaderSize + dataLength];
			var writer = new BytesWriter(result);
			writer.Write(PacketConsts.MagicBytes);
			writer.Write((int)PacketType.StringCommand);
			writer.Write(dataLength);
			writer.Write((byte)Command);
			writer.Write(text, TelreRexEncoding.Instance);

			return result;
		}
	}
}
