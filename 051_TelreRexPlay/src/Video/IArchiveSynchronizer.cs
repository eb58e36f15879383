using System;

namespace TelreRex.Play.Video;

/// Синхронизатор для воспроизведения архива или проигрывания стрима в X1.
public interface IArchiveSynchronizer<in T> : ITimeSynchronizer<T>
{
    /// <summary>
    /// Adds speed and a wait limit to the time synchronizer. T remains contravariant.
    /// </summary>
    TimeSpan MaxWaitTime { get; set; }
    float Speed { get; set; }
}
