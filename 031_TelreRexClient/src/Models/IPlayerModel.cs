using System.ComponentModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The archive playback as the player controls see it: one cell's player (ArchivePlayer) or the
/// shared playback of a grid (SyncPlayService).
/// </summary>
public interface IPlayerModel : INotifyPropertyChanged
{
    DateTime Position { get; }

    float Speed { get; }

    int SkipSeconds { get; }

    bool IsAlarmPlaying { get; }

    bool CanAlarmPlay { get; }

    bool IsPlaying { get; }

    bool IsForwardDirection { get; }

    IRecordsSource RecordsSource { get; }

    void SetSkipSeconds(int skipSecondsValue);

    void SetSpeed(float speed);

    void SetAlarmPlaying(bool value);

    void ResetPosition();

    void RewindToPosition(DateTime position);

    void Play();

    void PlayBackward();

    void Pause();

    void FrameBackward();

    void FrameForward();
}
