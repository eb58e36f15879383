/*
 * NAudio wave provider fed by pushing audio messages, reporting how much audio remains unplayed.
 */
using System;
using NAudio.Wave;
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public interface IAudioStream : IWaveProvider
{
    /// <summary>
    /// Unplayed samples duration
    /// </summary>
    TimeSpan BufferedDuration { get; }
    

    byte[] Push(IAudioMessage message);
    void ClearBuffer();
}
