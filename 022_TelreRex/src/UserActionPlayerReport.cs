/*
 * Decodes a player report user-action log entry. The base class hands a byte reader to ReadData,
 * which reads a fixed binary layout into a PlayerReport.
 */
using TelreRex.Archive;
using TelreRex.Utils;

namespace TelreRex
{
    internal class UserActionPlayerReport : LogEntryBase<PlayerReport>, IUserActionLogEntry
    {
        public UserActionPlayerReport(byte[] data)
            : base(data, ReadData)
        {
        }

        private static PlayerReport ReadData(BytesReader reader, int dataCount)
        {
            // The layout starts with exactly 128 one-byte camera filters, read in order.
            const int filtersCount = 128;
            var filters = new List<PlayerFilter>(filtersCount);
            for (var i = 0; i < filtersCount; i++)
                filters.Add((PlayerFilter)reader.ReadByte());
            var mask = (PlayerMiscMask)reader.ReadByte();
            var isExport = reader.ReadByte() != 0;
            var timeOrder = (PlayerReportTimeOrder)reader.ReadByte();
            // One byte is read and discarded so the reader lands on the first timestamp.
            reader.ReadByte();
            // Timestamps are Unix seconds; DateTime on the zero-offset value gives UTC clock time
            // with Unspecified kind.
            var rangeMin = DateTimeOffset.FromUnixTimeSeconds(reader.ReadUInt32()).DateTime;
            var rangeMax = DateTimeOffset.FromUnixTimeSeconds(reader.ReadUInt32()).DateTime;
            var reportStart = DateTimeOffset.FromUnixTimeSeconds(reader.ReadUInt32()).DateTime;
            var reportEnd = DateTimeOffset.FromUnixTimeSeconds(reader.ReadUInt32()).DateTime;
            return new PlayerReport(filters, mask, isExport, timeOrder, rangeMin, rangeMax, reportStart, reportEnd);
        }
    }
}
