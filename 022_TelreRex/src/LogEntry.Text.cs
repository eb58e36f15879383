using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// A server log entry whose payload is text in the servers' encoding.
    /// </summary>
    internal class LogEntry : LogEntryBase<string>
    {
        public LogEntry([NotNull] byte[] data)
            : base(data, (reader, count) => reader.ReadString(count, TelreRexEncoding.Instance))
        {
        }

        [NotNull]
        public string LogText => LogData ?? string.Empty;
    }

    /// <summary>
    /// A log entry that records what a user did.
    /// </summary>
    internal interface IUserActionLogEntry : ILogEntryBase
    {
    }
}
