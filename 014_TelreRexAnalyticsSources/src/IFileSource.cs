/*
 * Contract for a finite, seekable video source that reports its length, rate and position and
 * signals its end.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

public interface IFileSource : IVideoSource
{
    event Action<IFileSource> StreamEnded;
    int FrameCount { get; }
    DateTime Start { get; }
    TimeSpan Duration { get; }
    long Timestamp { get; }
    double FPS { get; }
    void ChangePosition(DateTime position);
    bool TrySetPreviousFrame();
}
