/*
 * Asynchronous video frame source that also judges frame actuality and reports statistics.
 */
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Play.Video;

public interface IRawFrameSource
{
    [NotNull, ItemNotNull] Task<IVideoMessage> GetNextFrameAsync(CancellationToken cancellationToken);

    bool IsFrameActual([NotNull] IChannelMessage frame);

    FrameSourceStatistic Statistic { get; }
}
