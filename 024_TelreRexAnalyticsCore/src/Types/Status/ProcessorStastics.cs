namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// One consumer of the message bus and the events it dropped.
/// </summary>
public sealed class ProcessorStastics
{
    public string Name { get; set; }
    public DateTime? TimeLastEventDropped { get; set; }
    public ulong CountEventsDropped { get; set; }
}
