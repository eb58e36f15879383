using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

// The player's stream modes, not the server protocol's VideoStreamMode of namespace TelreRex.
using VideoStreamMode = TelreRex.Play.Video.VideoStreamMode;

/// <summary>
/// The frame rate and stream chosen for each cell or channel, kept in the user profile
/// (VideoModesService).
/// </summary>
public interface IVideoModesService
{
    event EventHandler<VideoModesSource>? SettingsChanged;

    void AddOrUpdate(Marker marker, FrameRateMode frameRateMode);

    void AddOrUpdate(Marker marker, VideoStreamMode videoStreamMode);

    VideoModesSource FindSource(Marker marker);
}
