/*
 * Collects per-frame video statistics, resettable, returning the accumulated summary.
 */
using System;

namespace TelreRex.Play.Video;

public interface IVideoStatisticAccumulator : IDisposable
{
    void Update(IVideoMessage frame);
    void Reset();

    VideoStatistic GetVideoStatistic();
}
