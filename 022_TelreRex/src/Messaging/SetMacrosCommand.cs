/*
 * Sends a macro definition as a binary command whose payload is the macro id followed by nested
 * packets: an optional name packet and one string packet per command. The constructor checks the
 * commands against the server version first. Asm then sizes and fills the payload, and the helpers
 * give each nested packet the same magic, type and length header that the outer packet uses.
 */
using System;
using System.Collections.Generic;

using TelreRex.Utils;

namespace TelreRex.Messaging
{
	internal sealed class SetMacrosCommand : BinaryCommand
	{
		public AutomationMacros Macros { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.MACROS_SET;

		public SetMacrosCommand(AutomationMacros macros, DominationVersion version)
		{
			CheckMacros(macros, version);
			Macros = macros;
		}

		/// <summary>
		/// Throws ArgumentException naming the macro when any command raises a camera alarm and the
		/// server version lacks that feature.
		/// </summary>
		private static void CheckMacros(AutomationMacros macros, DominationVersion version)
		{
			bool raiseAlarm = TelreRexServerFeatures.RaiseAlarmOnCamera(version);
			foreach (var c in macros.CommandList)
			{
				if (c.Command == StringCommands.RAISE_CAMALARM && !raiseAlarm)
				{
					throw new ArgumentException($"Макрос \"{macros.Name}\" содержит команду вызова тревоги на камере, которая не поддерживается сервером.", nameof(macros));
				}
			}
		}

		protected override byte[] GetData()
		{
			return Asm(false);
		}

		private byte[] Asm(bool delete)
		{
			byte[] buffer;
			// Starts at four bytes for the macro id, which is written ahead of the nested packets.
			int length = 4;
			var packetBuffers = new List<byte[]>();
			// The re-encoded name goes as a Log packet, which has no command byte.
			if (!string.IsNullOrEmpty(Macros.Name))
			{
				buffer = MakeStringPacket(PacketType.Log, TelreRexEncoding.ReencodeFrom1251(Macros.Name), StringCommands.GET);
				packetBuffers.Add(buffer);
				length += buffer.Length;
			}

			foreach (var macrosCommand in Macros.CommandList)
			{
				buffer = MakeStringPacket(PacketType.StringCommand, macrosCommand.Args, macrosCommand.Command);
				packetBuffers.Add(buffer);
				length += buffer.Length;
			}

			// Short payloads are padded with one empty GET packet. A macro with no name and no
			// commands has length 4, so it gets this pad.
			if (length <= 46 && !delete)
			{
				buffer = MakeStringPacket(PacketType.StringCommand, string.Empty, StringCommands.GET);
				packetBuffers.Add(buffer);
				length += buffer.Length;
			}

			byte[] data = new byte[length];
			var writer = new BytesWriter(data);
			writer.Write(Macros.ID);
			foreach (var packetBuffer in packetBuffers)
			{
				writer.Write(packetBuffer);
			}

			return data;
		}

		private static byte[] MakeStringPacket(PacketType pt, string str, StringCommands command)
		{
			// When encoding returns null, the method builds a StringCommand packet that holds only
			// the command byte, whatever type was requested.
			var data = TelreRexEncoding.ObsoleteEncodeString(str, 0);
			if (data == null)
			{
				return CreatePacket((byte)command, Array.Empty<byte>(), PacketType.StringCommand);
			}

			return (pt != PacketType.StringCommand)
			? CreatePacket(data, pt)
			: CreatePacket((byte)command, data, PacketType.StringCommand);
		}

		private static byte[] CreatePacket(byte[] data, PacketType pt)
		{
			byte[] buffer = new byte[data.Length + PacketConsts.HeaderSize];
			SetHeader(buffer, pt, data.Length);
			data.CopyTo(buffer, PacketConsts.HeaderSize);

			return buffer;
		}

		/// <summary>
		/// The header length counts the command byte, so 3 data bytes give a length of 4.
		/// </summary>
		private static byte[] CreatePacket(byte command, byte[] data, PacketType pt)
		{
			byte[] buffer = new byte[data.Length + PacketConsts.HeaderSize + /*Command*/1];
			SetHeader(buffer, pt, data.Length + 1);
			buffer[PacketConsts.HeaderSize] = command;
			data.CopyTo(buffer, PacketConsts.HeaderSize + 1);

			return buffer;
		}

		private static void SetHeader(byte[] buffer, PacketType packetType, int dataLength)
		{
			var writer = new BytesWriter(buffer);
			writer.Write(PacketConsts.MagicBytes);
			writer.Write((int)packetType);
			writer.Write(dataLength);
		}
	}
}
