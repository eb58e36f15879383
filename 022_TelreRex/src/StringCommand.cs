/*
 * Base for commands with a text body: subclasses supply Command and GetText, and Serialize places
 * the text after a 16-byte header using TelreRexEncoding.
 */
using System.IO;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public abstract class StringCommand : ISerializableCommand
	{
		internal abstract StringCommands Command { get; }

		protected abstract string GetText();

		[NotNull]
		public byte[] Serialize()
		{
			string text = GetText();
			// The length counts bytes in that encoding, not characters, plus one for the command
			// byte.
			int bodyLength = 1 + TelreRexEncoding.Instance.GetByteCount(text);
			int packetLength = 16 + bodyLength;
			var bytes = new byte[packetLength];

			using (var writer = BinaryUtils.Write(bytes))
			{
				writer.Write(PacketConsts.magic);
				writer.Write(0);
				writer.Write(bodyLength);
				using (var textWriter = new StreamWriter(writer.BaseStream, TelreRexEncoding.Instance))
				{
					// The command byte is written straight to the stream first, and the buffered
					// text follows it when the text writer is disposed.
					writer.Write((byte)Command);
					textWriter.Write(text);
				}
			}

			return bytes;
		}
	}
}
