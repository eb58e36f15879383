using System.ComponentModel;
using NAudio.Wave;

namespace TelreRex.Client.Models;

/// <summary>
/// The microphone of this computer, for talking to cameras (AudioRecordingService).
/// </summary>
public interface IAudioRecordingService : INotifyPropertyChanged
{
    /// <summary>
    /// A capture device is there.
    /// </summary>
    bool CanRecord { get; }

    /// <summary>
    /// Records while any subscription is there; the first one's format is used.
    /// </summary>
    IAudioRecordingSubscription CreateSubscription(WaveFormat waveFormat);
}
