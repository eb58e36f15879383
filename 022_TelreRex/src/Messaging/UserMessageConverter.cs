/*
 * Turns a UserMessage into a LogMessage. Only version 2 messages with a non-empty JSON body are
 * parsed: a SnapshotTaken type becomes a SnapshotTakenMessage, and every other outcome becomes an
 * UnknownTypeLogMessage. The JSON options are built once per converter and reused, and every entry
 * gets IPAddress.Any as its address.
 */
using System;
using System.Net;
using System.Text.Json;

namespace TelreRex.Messaging;

internal class UserMessageConverter
{
    private readonly JsonSerializerOptions _options;
    
    public UserMessageConverter()
    {
        _options = UserMessageCommandsFactory.BuildOptions();
    }
    
    public LogMessage ConvertUserMessage(UserMessage msg)
    {
        // Other versions or an empty body skip JSON entirely and yield an unknown entry with no
        // user name.
        if (msg.Version != 2 || string.IsNullOrEmpty(msg.Message))
        {
            return UnknownTypeLogMessage.Create(new LogEntryStub(msg.Timestamp, IPAddress.Any, null));
        }
         
        switch (msg.MessageType)
        {
            case (int)UserMessage.MessageTypeId.SnapshotTaken:
            {
                var description = JsonSerializer.Deserialize<UserMessageCommandsFactory.SnapshotTakenCommandDescription>(msg.Message, _options);

                if (description is null)
                {
                    return CreateUnknownTypeLogMessage(msg);
                }
                
                return SnapshotTakenMessage.Create(new LogEntryStub(
                        msg.Timestamp,
                        IPAddress.Any,
                        description.UserName),
                    msg.SourceIndex,
                    description.Time,
                    description.UserId,
                    description.MachineName,
                    description.Description);
            }
            default:
                return CreateUnknownTypeLogMessage(msg);
        }
    }

    /// <summary>
    /// Parses the body again to recover at least the user name. A JSON literal null gives an entry
    /// without a user name, while malformed JSON makes JsonSerializer throw a JsonException out of
    /// this method.
    /// </summary>
    private LogMessage CreateUnknownTypeLogMessage(UserMessage msg)
    {
        var description = JsonSerializer.Deserialize<UserMessageCommandsFactory.UserNameDescription>(msg.Message, _options);

        if (description is null)
        {
            return UnknownTypeLogMessage.Create(new LogEntryStub(msg.Timestamp, IPAddress.Any, null));
        }
        
        return UnknownTypeLogMessage.Create(new LogEntryStub(msg.Timestamp, IPAddress.Any, description.UserName));
    }
    
    private record LogEntryStub(DateTime Timestamp, IPAddress Address, string UserName) : ILogEntryBase;
}
