/*
 * Base for commands sent as binary packets: a subclass supplies a command code and a payload, and
 * Serialize places them after the shared header of magic bytes, packet type and length.
 */
using TelreRex.Utils;

namespace TelreRex.Messaging
{
	internal abstract class BinaryCommand : ISerializableCommand
	{
		protected static readonly byte[] EmptyData = [];

		internal abstract BinaryCommands Command { get; }

		protected abstract byte[] GetData();

		public byte[] Serialize(int protocolVersion)
		{
			byte[] data = GetData();
			// The length field counts the one command byte plus the payload, so an empty payload
			// gives 1.
			int dataLength = 1 + data.Length;

			byte[] result = new byte[PacketConsts.HeaderSize + dataLength];
			var writer = new BytesWriter(result);
			writer.Write(PacketConsts.MagicBytes);
			writer.Write((int)PacketType.BinaryCommand);
			writer.Write(dataLength);
			writer.Write((byte)Command);
			writer.Write(data);

			return result;
		}
	}
}
