/*
 * Reports the image queue's current time difference as the delay the synchronizer corrects for.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Analytics.Sources.TelreRex;
using TelreRex.Play.Video;

namespace ConfigGUI.Model.Video;

public class TimeCorrector( [NotNull] IImageQueue imageQueue ) : ITimeCorrector
{
    [NotNull]
    private IImageQueue Queue { get; } = imageQueue;

    /// <inheritdoc />
    public TimeSpan GetCurrentDelay() => Queue.TimeDifference;
}
