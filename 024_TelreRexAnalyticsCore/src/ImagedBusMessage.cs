/*
 * Bus message that owns an ImagedFrameResult and frees it by reference counting. AddRef and
 * Release forward to a MemoryUsage whose callback disposes the frame result once the count returns
 * to zero.
 */
using System.Diagnostics;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public class ImagedBusMessage : ChannelBusMessage
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ImagedFrameResult _imagedFrameResult;

    [NotNull]
    private IMemoryUsage MemoryUsage { get; }

    [NotNull]
    public override ImagedFrameResult FrameResult => _imagedFrameResult;

    public ImagedBusMessage([NotNull] ImagedFrameResult frameResult) : base(frameResult)
    {
        _imagedFrameResult = frameResult ?? throw new ArgumentNullException(nameof(frameResult));
        MemoryUsage = new MemoryUsage(() => { FrameResult.Dispose(); });
    }

    public override void Release()
    {
        MemoryUsage?.Release();
    }

    public override void AddRef()
    {
        MemoryUsage?.AddRef();
    }

    public void AddRef(int count)
    {
        MemoryUsage?.AddRef(count);
    }

    /// <summary>
    /// True when the frame has any event other than a NotifyEvent, or at least one alarm event; a
    /// null AlarmEvents makes the second test false.
    /// </summary>
    public bool IsProcessed =>
        FrameResult.Events.Count(x => x is not NotifyEvent) > 0 || AlarmEvents?.Count > 0;
}
