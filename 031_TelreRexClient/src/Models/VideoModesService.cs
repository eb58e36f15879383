/*
 * Holds per-source frame rate and stream mode choices loaded from the VideoModeSettings section
 * and writes them back whenever storage raises BeforeSave. Only sources that differ from the
 * defaults are kept: a new default entry is not stored, and an entry changed back to defaults is
 * removed. SettingsChanged is raised for each new source and for each actual change. FindSource
 * returns a fresh default source for an unknown marker.
 */
using System;
using System.Linq;

using TelreRex.Play.Video;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    // The player's stream modes, not the server protocol's VideoStreamMode of namespace TelreRex.
    using VideoStreamMode = TelreRex.Play.Video.VideoStreamMode;

    public class VideoModesService : IVideoModesService, IDisposable
    {
        const string SectionName = "VideoModeSettings";
        public event EventHandler<VideoModesSource>? SettingsChanged;

        public VideoModesService(IUserSettingsStorage settingsStorage)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            VideoModes = Deserialize();
            SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
        }

        VideoModes Deserialize()
        {
            return SettingsStorage.Deserialize(SectionName, () => new VideoModes());
        }

        void SettingsStorage_BeforeSave(object? sender, EventArgs args)
        {
            SettingsStorage.Serialize(VideoModes, SectionName);
        }


        public void Dispose()
        {
            // Only unsubscribes; unlike the option classes, Dispose does not save.
            SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
        }

        VideoModes VideoModes { get; }
        ISettingsStorage SettingsStorage { get; }

        public void AddOrUpdate(Marker marker, FrameRateMode frameRateMode)
        {
            var sources = VideoModes.Sources;
            var source = sources.FirstOrDefault(x => x.SourceMarker == marker);
            if (source == null)
            {
                source = new VideoModesSource(marker) { FrameRateMode = frameRateMode };
                if (!source.IsDefault)
                    sources.Add(source);

                // Raised even when the new source equals the defaults and was not stored, so
                // listeners still hear of the request.
                SettingsChanged?.Invoke(this, source);
                return;
            }

            // An unchanged mode raises nothing. Setting all frames with an auto stream removes the
            // entry, yet the event still carries the removed source.
            if (source.FrameRateMode != frameRateMode)
            {
                source.FrameRateMode = frameRateMode;
                if (source.IsDefault)
                    sources.Remove(source);

                SettingsChanged?.Invoke(this, source);
            }
        }

        /// <summary>
        /// Same flow as the frame-rate overload, applied to the stream mode.
        /// </summary>
        public void AddOrUpdate(Marker marker, VideoStreamMode videoStreamMode)
        {
            var sources = VideoModes.Sources;
            var source = sources.FirstOrDefault(x => x.SourceMarker == marker);
            if (source == null)
            {
                source = new VideoModesSource(marker) { VideoStreamMode = videoStreamMode };
                if (!source.IsDefault) 
                    sources.Add(source);

                SettingsChanged?.Invoke(this, source);
                return;
            }

            if (source.VideoStreamMode != videoStreamMode)
            {
                source.VideoStreamMode = videoStreamMode;
                if (source.IsDefault)
                    sources.Remove(source);

                SettingsChanged?.Invoke(this, source);
            }
        }

        public VideoModesSource FindSource(Marker marker)
        {
            // The fallback source is not added to the list, so changing it persists nothing;
            // AddOrUpdate is the way to store a mode.
            return VideoModes.Sources.FirstOrDefault(x => x.SourceMarker == marker) ?? new VideoModesSource(marker);
        }
    }
}
