/*
 * Uploads a macros definition to the server. The constructor first rejects macros the server
 * version cannot run, then GetData assembles the payload. It begins with the four-byte macros ID
 * and is followed by framed packets: an optional name packet, one packet per command, and a
 * trailing empty GET packet when the result is short.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TelreRex.Utils;

namespace TelreRex
{
    internal sealed class SetMacrosCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.MACROS_SET;

        public TelreRexMacros Macros { get; }

        public SetMacrosCommand(TelreRexMacros macros, Version version)
        {
            CheckMacros(macros, version);
            Macros = macros;
        }

        static void CheckMacros(TelreRexMacros macros, Version version)
        {
            // Checked once before the loop; any RAISE_CAMALARM command on a server without that
            // feature makes the constructor throw ArgumentException.
            var raiseAlarmOnCamera = TelreRexServerFeatures.RaiseAlarmOnCamera(version);

            foreach (var command in macros.CommandList)
            {
                if (command.Command == StringCommands.RAISE_CAMALARM && !raiseAlarmOnCamera)
                {
                    throw new ArgumentException($"Макрос \"{macros.Name}\" содержит команду вызова тревоги на камере, которая не поддерживается сервером.", nameof(macros));
                }
            }
        }

        protected override byte[] GetData() => Asm(false);

        private unsafe byte[] Asm(bool delete)
        {
            byte[] asmData;
            // Starts at 4 to reserve room for the macros ID written first.
            var length = 4;

            var pm = new List<byte[]>();

            if (!string.IsNullOrEmpty(Macros.Name))
            {
                // The name goes in a Log packet, so MakeStringPacket drops the GET command byte
                // for it.
                asmData = MakeStringPacket(PacketType.Log, Macros.Name, StringCommands.GET);
                pm.Add(asmData);
                length += asmData.Length;
            }
            foreach (var stringCommand in Macros.CommandList)
            {
                asmData = MakeStringPacket(PacketType.StringCommand, stringCommand.Args, stringCommand.Command);
                pm.Add(asmData);
                length += asmData.Length;
            }

            // Short results get an extra empty GET packet, but only when delete is false. One
            // command whose text encodes to 20 bytes gives 4 + 16 + 1 + 20 = 41, which is at most
            // 46, so the filler is added.
            if (length <= 46 && !delete)
            {
                asmData = MakeStringPacket(PacketType.StringCommand, string.Empty, StringCommands.GET);
                pm.Add(asmData);
                length += asmData.Length;
            }

            var asm = new byte[length];
            fixed (byte* fasm = asm)
            {
                *(int*)fasm = Macros.ID;
                var pp = 4;
                foreach (var memPacket in pm)
                {
                    Marshal.Copy(memPacket, 0, (IntPtr)(fasm + pp), memPacket.Length);
                    pp += memPacket.Length;
                }
            }
            return asm;
        }

        private static byte[] MakeStringPacket(PacketType pt, string str, StringCommands command)
        {
            // If encoding yields null, the command byte is sent with no data as a StringCommand
            // packet, whatever type was asked for.
            var bytes = TelreRexEncoding.ObsoleteEncodeString(str, 0);
            if (bytes == null)
                return CreatePacket((byte)command, new byte[0], PacketType.StringCommand);

            return pt == PacketType.StringCommand ? CreatePacket((byte)command, bytes, pt) : CreatePacket(bytes, pt);
        }

        private static byte[] CreatePacket(byte[] data, PacketType pt)
        {
            // Sixteen-byte header followed by the raw data.
            var buffer = new byte[data.Length + 16];

            SetHeader(buffer, pt, data.Length);

            data.CopyTo(buffer, 16);
            return buffer;
        }

        private static byte[] CreatePacket(byte command, byte[] data, PacketType pt)
        {
            // Header, then one command byte, then the data; the header's length counts the command
            // byte.
            var buffer = new byte[data.Length + 16 + 1];

            SetHeader(buffer, pt, data.Length + 1);

            buffer[16] = command;
            data.CopyTo(buffer, 16 + 1);
            return buffer;
        }

        private static void SetHeader(byte[] buffer, PacketType pt, int dataLength)
        {
            // Header layout: magic copied from offset 0, packet type as an int at offset 8, data
            // length as an int at offset 12.
            PacketConsts.magic.CopyTo(buffer, 0);
            BitConverter.GetBytes((int)pt).CopyTo(buffer, 8);
            BitConverter.GetBytes(dataLength).CopyTo(buffer, 12);
        }
    }
}
