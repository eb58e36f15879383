/*
 * Wraps a binary archive packet and parses its payload into storage item records once, at
 * construction, using the packet type.
 */
using System.Collections.Generic;

namespace TelreRex.Archive
{
    internal class ArchiveTimesMessage : BinaryMessage
    {
        public IReadOnlyList<StorageItemRecord> StorageRecords { get; }

        public ArchiveTimesMessage(PacketType packetType, byte[] data) : base(data)
        {
            StorageRecords = StorageItemRecord.GetRecords(packetType, data);
        }
    }
}
