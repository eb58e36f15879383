/*
 * Fallback user-action entry that keeps all dataCount payload bytes as an uppercase hex string.
 */
using TelreRex.Utils;

namespace TelreRex
{
    internal class UserUnknownAction : LogEntryBase<string>, IUserActionLogEntry
    {
        public UserUnknownAction(byte[] data)
            : base(data, delegate (BytesReader reader, int dataCount) { return Convert.ToHexString(reader.ReadBytes(dataCount)); })
        {
        }
    }
}
