/*
 * Supplies a fixed playback state: forward direction, minimum position, playing at speed 1.0, with
 * zero skip seconds and no alarm. All properties are get-only, so their values stay the same after
 * construction.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace TelreRex.Play.Audio;

public sealed class EmptyPlayStateProvider : IPlayStateProvider, INotifyPropertyChanged
{
    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <inheritdoc />
    public bool IsForwardDirection { get; } = true;

    /// <inheritdoc />
    public DateTime Position { get; } = DateTime.MinValue;

    /// <inheritdoc />
    public bool IsPlaying { get; } = true;

    /// <inheritdoc />
    public float Speed { get; } = 1.0f;

    /// <inheritdoc />
    public int SkipSeconds { get; }

    /// <inheritdoc />
    public bool IsAlarmPlaying { get; }

    /// <inheritdoc />
    public bool CanAlarmPlay { get; }

    [NotifyPropertyChangedInvocator]
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // When no handler is subscribed, the null-conditional call raises nothing; otherwise the
        // calling member's name is passed as the property name.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
