/*
 * Per-source frame rate and stream modes keyed by a source marker. They default to all frames and
 * an auto stream and are serialized through private fields.
 */
using System;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

// The player's stream modes, not the server protocol's VideoStreamMode of namespace TelreRex.
using VideoStreamMode = TelreRex.Play.Video.VideoStreamMode;

[DataContract(Namespace = "")]
public class VideoModesSource : NotifyObject
{
    public VideoModesSource(Marker marker)
    {
        SourceMarker = marker ?? throw new ArgumentNullException(nameof(marker));

        _frameRateMode = AllFramesMode.Mode;
        _videoStreamMode = AutoVideoStreamMode.Mode;
    }

    [DataMember(Name = "SourceMarker")] public Marker SourceMarker { get; private set; }

    /// <summary>
    /// The fields, not the properties, are the data members, so loading bypasses SetProperty and
    /// raises no change notifications.
    /// </summary>
    [DataMember(Name = "FrameRateMode")] FrameRateMode _frameRateMode;
    [DataMember(Name = "VideoStreamMode")] VideoStreamMode _videoStreamMode;

    public FrameRateMode FrameRateMode
    {
        get => _frameRateMode;
        set => SetProperty(ref _frameRateMode, value);
    }

    public VideoStreamMode VideoStreamMode
    {
        get => _videoStreamMode;
        set => SetProperty(ref _videoStreamMode, value);
    }

    public bool IsDefault => FrameRateMode == AllFramesMode.Mode
                          && VideoStreamMode == AutoVideoStreamMode.Mode;

    [OnDeserialized]
    void OnDeserialized(StreamingContext streamingContext)
    {
        // Each loaded mode is replaced by the shared instance of its type, the same instances
        // IsDefault compares with, and a null or unknown mode falls back to the default. Any
        // stored SecondsPerFrameMode becomes the one-second instance, whatever its interval.
        _frameRateMode = _frameRateMode switch
        {
            AllFramesMode _ => AllFramesMode.Mode,
            OnlyKeyFramesMode _ => OnlyKeyFramesMode.Mode,
            SecondsPerFrameMode _ => SecondsPerFrameMode.OneSecondPerFrameMode,
            AutoFramesMode _ => AutoFramesMode.Mode,
            _ => AllFramesMode.Mode,
        };

        _videoStreamMode = _videoStreamMode switch
        {
            AutoVideoStreamMode _ => AutoVideoStreamMode.Mode,
            MainVideoStreamMode _ => MainVideoStreamMode.Mode,
            SubstreamMode _ => SubstreamMode.Mode,
            _ => AutoVideoStreamMode.Mode,
        };
    }
}
