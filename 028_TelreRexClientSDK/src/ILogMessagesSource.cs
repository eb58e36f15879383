/*
 * A server that reports whether logs can be read and raises each log message as an event.
 */
using System;

namespace TelreRex.Client.SDK;

public interface ILogMessagesSource : IServer
{
    bool CanReadLogs { get; }

    event EventHandler<LogMessage> LogMessage;
}
