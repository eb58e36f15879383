namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// The server's state as the statistics service reads it from the diagnostics: the process, the
/// machine, the message bus and each channel.
/// </summary>
public sealed class ServerStatus
{
    public ChannelStatus[] Channels { get; set; }
    public DateTime? ServerStartTime { get; set; }
    public ProcessStatus ProcessStatus { get; set; }
    public SystemInfoStatus SystemInfo { get; set; }
    public MessageBusInfoStatus MessageBus { get; set; }
}
