/*
 * Builds user-action log entries. LogEntryBase reads a fixed binary layout: media header, IPv4
 * address, command byte, then a length-prefixed user name. The remaining bytes go to a reader
 * delegate chosen by each subclass. A second constructor builds an entry from values with an empty
 * payload. UserActionRtFilter uses the delegate to decode a realtime filter command as its data.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex
{
    internal abstract class LogEntryBase<T> : BinaryMessage, ILogEntryBase
    {
        internal override bool ShouldBeConfirmed => true;

        /// <summary>
        /// Fields are read strictly in layout order, and readData gets the reader positioned after
        /// the name plus the count of unread bytes, data.Length minus everything consumed so far.
        /// </summary>
        protected LogEntryBase([NotNull] byte[] data, Func<BytesReader, int, T> readData) : base(data)
        {
            BytesReader reader = new BytesReader(data);
            var header = reader.Read<MediaHeader>();
            uint ip = reader.ReadUInt32();
            byte command = reader.ReadByte();
            byte length = reader.ReadByte();
            // The name length is one byte, so a user name holds at most 255 encoded bytes.
            string name = reader.ReadString(length, TelreRexEncoding.Instance);
            T logData = readData(reader, data.Length - reader.Position);
            
            Timestamp = header.Timestamp;
            Address = new IPAddress(ip);
            Command = (StringCommands)command;
            UserName = name;
            LogData = logData;
        }

        public static byte ReadCommand([NotNull] byte[] data)
        {
            // Picks out the command byte without a full parse, at the header size plus the 4-byte
            // address. This lets a caller choose the entry type before constructing it.
            return data[Marshal.SizeOf<MediaHeader>() + sizeof(uint)];
        }

        public IPAddress Address { get; }

        public StringCommands Command { get; }

        [NotNull]
        public string UserName { get; }

        public T LogData { get; }

        public DateTime Timestamp { get; }

        /// <summary>
        /// Builds an entry directly from values; the underlying message payload is an empty array.
        /// </summary>
        protected LogEntryBase(DateTime timestamp, IPAddress ipAddress, StringCommands command, [NotNull] string userName, T logData) : base(Array.Empty<byte>())
        {
            Timestamp = timestamp;
            Address = ipAddress;
            Command = command;
            UserName = userName;
            LogData = logData;
        }
    }

    internal class UserActionString : LogEntry, IUserActionLogEntry
    {
        public UserActionString(byte[] data) : base(data)
        {
        }
    }

    internal class UserActionRtFilter : LogEntryBase<SetRealtimeFilterCommand>, IUserActionLogEntry
    {
        public UserActionRtFilter(byte[] data) : base(data, ReadData)
        {
        }

        private static SetRealtimeFilterCommand ReadData(BytesReader reader, int dataCount)
        {
            // The command is deserialized from the reader's current position, which is right after
            // the user name.
            return SetRealtimeFilterCommand.Deserialize(reader);
        }
    }
}
