namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// What the message bus's consumers dropped.
/// </summary>
public sealed class MessageBusInfoStatus
{
    public IReadOnlyList<ProcessorStastics> ProcessorStastics { get; set; }
}
