/*
 * Base for commands whose body is raw bytes: subclasses supply Command and GetData, and Serialize
 * frames them into a single packet.
 */
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public abstract class BinaryCommand : ISerializableCommand
	{
		protected static readonly byte[] EmptyData = new byte[] {};

		internal abstract BinaryCommands Command { get; }

		protected abstract byte[] GetData();

		[NotNull]
		public byte[] Serialize()
		{
			var dataBytes = GetData();
			// The body is the command byte plus the data, placed after a 16-byte header, so 4 data
			// bytes give a body of 5 and a packet of 21 bytes.
			int bodyLength = 1 + dataBytes.Length;
			int packetLength = 16 + bodyLength;
			var bytes = new byte[packetLength];

			using (var writer = BinaryUtils.Write(bytes))
			{
				writer.Write(PacketConsts.magic);
				// StringCommand writes 0 in this slot.
				writer.Write(5);
				writer.Write(bodyLength);
				writer.Write((byte)Command);
				writer.Write(dataBytes, 0, dataBytes.Length);
			}

			return bytes;
		}
	}
}
