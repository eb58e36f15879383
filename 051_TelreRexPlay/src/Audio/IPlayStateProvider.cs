/*
 * Observable playback state; ArchiveAudioPipeline reacts to direction, playing, speed, skip
 * seconds and position changes.
 */
using System;
using System.ComponentModel;

namespace TelreRex.Play.Audio;

/// Это параметры скорости плеера - видео и аудио.
public interface IPlayStateProvider : INotifyPropertyChanged
{
    bool IsForwardDirection { get; }
    DateTime Position { get; }
    bool IsPlaying { get; }
    float Speed { get; }
    int SkipSeconds { get; }
    bool IsAlarmPlaying { get; }
    bool CanAlarmPlay { get; }
}
