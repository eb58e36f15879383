using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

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
