/*
 * Holds video frame timing values as properties that raise PropertyChanged. Each setter stores the
 * new value and then notifies with the property's own name. It skips the event when the value is
 * unchanged. The nullable timestamps can be cleared back to null.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace TelreRex.Play.Video;

public sealed class FrameSourceStatistic : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    private DateTime _currentFrameTime;
    public DateTime CurrentFrameTime
    {
        get => this._currentFrameTime;
        set
        {
            // Leaving early on an equal value means listeners only hear about real changes, so an
            // assignment repeated every frame raises nothing.
            if (this._currentFrameTime == value) return;
            this._currentFrameTime = value;
            this.OnPropertyChanged();
        }
    }
    private DateTime _nextFrameTime;
    public DateTime NextFrameTime 
    { 
        get => this._nextFrameTime;
        set
        {
            if (this._nextFrameTime == value) return;
            this._nextFrameTime = value;
            this.OnPropertyChanged();
        }
    }
    private string _nextFrameSource;
    public string NextFrameSource
    {
        get => this._nextFrameSource;
        set
        {
            // String == compares contents, so assigning an equal string from a different instance
            // raises no event.
            if (this._nextFrameSource == value) return;
            this._nextFrameSource = value;
            this.OnPropertyChanged();
        }
    }

    private DateTime? _beforeRenderFrame;
    public DateTime? BeforeRenderFrame
    {
        get => this._beforeRenderFrame;
        set
        {
            // Nullable equality treats null == null as true but null against a set time as
            // different, so only clearing a set value notifies.
            if (this._beforeRenderFrame == value) return;
            this._beforeRenderFrame = value;
            this.OnPropertyChanged();
        }
    }

    private DateTime? _firstDecodedFrame;
    public DateTime? FirstDecodedFrame
    {
        get => this._firstDecodedFrame;
        set
        {
            if (this._firstDecodedFrame == value) return;
            this._firstDecodedFrame = value;
            this.OnPropertyChanged();
        }
    }

    private DateTime? _decodingFrame;
    public DateTime? DecodingFrame
    {
        get => this._decodingFrame;
        set
        {
            if (this._decodingFrame == value) return;
            this._decodingFrame = value;
            this.OnPropertyChanged();
        }
    }

    [NotifyPropertyChangedInvocator]
    void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // CallerMemberName gives the calling setter's name. The ?. skips the call when no handler
        // is attached.
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
