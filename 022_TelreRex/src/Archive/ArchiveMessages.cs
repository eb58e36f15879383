using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex.Archive
{
    /// <summary>
    /// The days that hold records; the packet type chooses the record layout.
    /// </summary>
    internal sealed class ArchiveDaysMessage : BinaryMessage
    {
        public ArchiveDaysMessage(PacketType packetType, [NotNull] byte[] data) : base(data)
        {
            ArchiveDays = StorageItemRecord.GetDays(packetType, data);
        }

        public IReadOnlyList<StorageItemRecord> ArchiveDays { get; }
    }

    /// <summary>
    /// Where the player is: a time index, or 0 when the player stopped or ran off the end.
    /// </summary>
    internal sealed class PlayerPositionMessage : BinaryMessage
    {
        public PlayerPositionMessage([NotNull] byte[] data) : base(data)
        {
            var timeIndex = BitConverter.ToUInt32(data, 0);
            IsReset = timeIndex == 0;
            Position = TimeConverter.TimeIndexToTime(timeIndex);
        }

        public bool IsReset { get; }

        public DateTime Position { get; }
    }
}
