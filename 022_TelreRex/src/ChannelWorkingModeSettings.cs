/*
 * Holds one channel's recording settings for each server time zone and writes edited values back
 * to the server. The public constructor reads the channel's per-zone arrays, audio flags and
 * timeshift into a list of TimeZoneMode objects, turning integer gaps into VideoRecordingMode
 * values through FromTimegap. ApplyAsync clones the instance, clamps prerecording times, compares
 * each value of the clone with the channel's current value, and passes only differing ones to
 * SetValue. GetDTO and CopyFrom move values in and out, and the nested Watcher forwards change
 * notifications from the same channel sources the constructor reads.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using TelreRex.Settings;
using TelreRex.Utils;
namespace TelreRex;
[PublicAPI]
public class ChannelWorkingModeSettings : ChannelSettingOnServerBase<ChannelWorkingModeSettings>,
    IEquatable<ChannelWorkingModeSettings>
{
    /// <summary>
    /// Captured from the server in the public constructor and carried through Clone; it is handed
    /// to every TimeZoneMode but takes no part in Equals.
    /// </summary>
    private readonly DominationVersion _serverVersion;

    public IReadOnlyList<TimeZoneMode> TimeZoneModes { get; }

    public TimeSpan AnalyticFramePreemption { get; set; }

    public TimeSpan PrerecordingMaxTime { get; } = TimeSpan.FromSeconds(10);

    public ChannelWorkingModeSettings(TelreRexChannel channel)
        : base(channel.ChannelID)
    {
        var server = channel.Server;
        _serverVersion = server.Version;
        var audioProps = server.Audio[channel.ChannelID];
        // VaRecTimeshift is read as seconds, and ApplyAsync compares against the same conversion,
        // so an unchanged value produces no write.
        AnalyticFramePreemption = TimeSpan.FromSeconds(channel.VaRecTimeshift);
        var currentTimeZone = server.Settings.CurrentTimeZone;
        var zonesSettings = server.GeTimeZonesSettings();
        var modes = new List<TimeZoneMode>(zonesSettings.TimeZones.Count);

        foreach (var timeZone in zonesSettings.TimeZones)
        {
            // InternalIndex, not the position in TimeZones, indexes every per-zone array below and
            // becomes the ZoneIndex that ApplyAsync and CopyFrom match on.
            var zoneIndex = timeZone.InternalIndex;

            // The three skip arrays map to differently named modes: MotionSkip to Permanent,
            // PredDetSkip to Motion and DetSkip to Alarm; ApplyAsync writes them back with the
            // same pairing.
            var mode = new TimeZoneMode(zoneIndex, timeZone.Start, timeZone.End,
                zoneIndex == currentTimeZone, _serverVersion)
            {
                Permanent = FromTimegap(channel.MotionSkip[zoneIndex]),
                Motion = FromTimegap(channel.PredDetSkip[zoneIndex]),
                Alarm = FromTimegap(channel.DetSkip[zoneIndex]),
                IsAudioRecorded = audioProps.IsRecorded[zoneIndex],
                IsAnalyticsRecorded = channel.VaRec[zoneIndex],
                AlarmPrerecordingTime = TimeSpan.FromSeconds(channel.PrevRecTime[zoneIndex]),
                AlarmHoldTime = TimeSpan.FromSeconds(channel.AlarmDelay[zoneIndex]),
            };

            modes.Add(mode);
        }

        TimeZoneModes = modes;
    }

    /// <summary>
    /// Used by Clone; it takes the list as given and leaves AnalyticFramePreemption to the caller's
    /// object initializer.
    /// </summary>
    private ChannelWorkingModeSettings(int channelId, IReadOnlyList<TimeZoneMode> timeZoneModes,
        DominationVersion serverVersion)
        : base(channelId)
    {
        TimeZoneModes = timeZoneModes;
        _serverVersion = serverVersion;
    }

    /// <summary>
    /// Each of the three Set helpers skips SetValue when the server value already equals the user
    /// value; {0} in the key receives ChannelId and {1} the zone index, so
    /// "video.input.[{0}].va_rec.[{1}]" for channel 2, zone 1 becomes "video.input.[2].va_rec.[1]".
    /// </summary>
    private void SetBool(TelreRexServer server, bool serverValue, bool userValue, string key, int zoneIndex)
    {
        if (serverValue != userValue)
            SetValue(server, string.Format(key, ChannelId, zoneIndex), userValue);
    }

    private void SetTimeSpan(TelreRexServer server, TimeSpan serverValue, TimeSpan userValue, string key,
        int zoneIndex)
    {
        if (serverValue != userValue)
            SetValue(server, string.Format(key, ChannelId, zoneIndex), userValue);
    }

    private void SetInt(TelreRexServer server, int serverValue, int userValue, string key, int zoneIndex)
    {
        if (serverValue != userValue)
            SetValue(server, string.Format(key, ChannelId, zoneIndex), userValue);
    }

    internal override Task<ChannelWorkingModeSettings> ApplyAsync(TelreRexServer server,
        CancellationToken cancellationToken)
    {
        // The channel must exist on the server, since its current values are the baseline for
        // every comparison below.
        if (ChannelId >= server.Channels.Count)
            throw new ArgumentOutOfRangeException();

        var channel = server.Channels[ChannelId];

        var audioProperties = server.Audio[channel.ChannelID];

        // All edits happen on a clone, so this instance stays as the caller left it, and the
        // returned clone reflects what was sent, including the prerecording clamp.
        var current = Clone();

        if (current.AnalyticFramePreemption != TimeSpan.FromSeconds(channel.VaRecTimeshift))
            SetChannelValue(server, "video.input.[{0}].va_rec_timeshift", current.AnalyticFramePreemption);

        // Every prerecording time is raised to at least AnalyticFramePreemption before the
        // per-zone writes, so the clamped value is what gets compared and written; with preemption
        // 5 s, a zone set to 3 s is sent as 5 s.
        foreach (var modesMode in current.TimeZoneModes)
        {
            if (modesMode.AlarmPrerecordingTime < current.AnalyticFramePreemption)
                modesMode.AlarmPrerecordingTime = current.AnalyticFramePreemption;
        }

        foreach (var mode in current.TimeZoneModes)
        {
            var zoneIndex = mode.ZoneIndex;

            // Modes go through ToTimegap before the comparison, so a server gap that is not the
            // canonical number for its mode gets rewritten: a server value of 120 reads as
            // KeysFrames, ToTimegap gives 110, the two differ, and 110 is sent.
            SetInt(server, channel.MotionSkip[zoneIndex], ToTimegap(mode.Permanent),
                "video.input.[{0}].motionskip.[{1}]", zoneIndex);
            SetInt(server, channel.PredDetSkip[zoneIndex], ToTimegap(mode.Motion),
                "video.input.[{0}].preddetskip.[{1}]", zoneIndex);
            SetInt(server, channel.DetSkip[zoneIndex], ToTimegap(mode.Alarm), "video.input.[{0}].detskip.[{1}]",
                zoneIndex);
            SetBool(server, audioProperties.IsRecorded[zoneIndex], mode.IsAudioRecorded,
                "audio.input.[{0}].recorded.[{1}]", zoneIndex);
            SetBool(server, channel.VaRec[zoneIndex], mode.IsAnalyticsRecorded, "video.input.[{0}].va_rec.[{1}]",
                zoneIndex);
            SetTimeSpan(server, TimeSpan.FromSeconds(channel.PrevRecTime[zoneIndex]), mode.AlarmPrerecordingTime,
                "video.input.[{0}].prevrectime.[{1}]", zoneIndex);
            SetTimeSpan(server, TimeSpan.FromSeconds(channel.AlarmDelay[zoneIndex]), mode.AlarmHoldTime,
                "video.input.[{0}].alarmdelay.[{1}]", zoneIndex);
        }

        return Task.FromResult(current);
    }

    /// <summary>
    /// Each TimeZoneMode is cloned into a new array, so edits to the copy don't reach this
    /// instance's modes.
    /// </summary>
    public ChannelWorkingModeSettings Clone()
    {
        return new ChannelWorkingModeSettings(ChannelId, TimeZoneModes.Select(mode => mode.Clone()).ToArray(),
            _serverVersion)
        {
            AnalyticFramePreemption = AnalyticFramePreemption
        };
    }

    /// <summary>
    /// The DTO wraps this instance's own TimeZoneModes list, not a copy.
    /// </summary>
    public DTO GetDTO() => new(TimeZoneModes, AnalyticFramePreemption);

    public void CopyFrom(DTO dto)
    {
        // Zones are matched by ZoneIndex, not by position. A zone missing from the DTO takes the
        // DTO's zone 3 values, and First throws InvalidOperationException if zone 3 is also
        // absent. Start, End and the current-zone flag are not copied.
        foreach (var dest in TimeZoneModes)
        {
            var src = dto.TimeZoneModes.FirstOrDefault(m => m.ZoneIndex == dest.ZoneIndex)
                      ?? dto.TimeZoneModes.First(m => m.ZoneIndex == 3);

            dest.Permanent = src.Permanent;
            dest.Motion = src.Motion;
            dest.Alarm = src.Alarm;
            dest.IsAudioRecorded = src.IsAudioRecorded;
            dest.IsAnalyticsRecorded = src.IsAnalyticsRecorded;
            dest.AlarmPrerecordingTime = src.AlarmPrerecordingTime;
            dest.AlarmHoldTime = src.AlarmHoldTime;
        }

        AnalyticFramePreemption = dto.AnalyticFramePreemption;
    }

    /// <summary>
    /// Modes are compared in order, using TimeZoneMode's own equality; _serverVersion is not
    /// compared.
    /// </summary>
    public bool Equals(ChannelWorkingModeSettings? other)
    {
        return other != null &&
               TimeZoneModes.SequenceEqual(other.TimeZoneModes) &&
               AnalyticFramePreemption.Equals(other.AnalyticFramePreemption);
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The runtime types must match exactly, so an instance of a derived type never equals a
        // base instance.
        if (obj.GetType() != GetType()) return false;
        return Equals((ChannelWorkingModeSettings)obj);
    }

    public static IPropertyWatcher CreateWatcher(TelreRexChannel channel) => new Watcher(channel);

    /// <summary>
    /// Enum values not listed fall back to 1, the same gap as AllFrames.
    /// </summary>
    internal static int ToTimegap(VideoRecordingMode recordingMode)
    {
        return recordingMode switch
        {
            VideoRecordingMode.Disabled           => -1,
            VideoRecordingMode.OneFramePerMinute  => 59990,
            VideoRecordingMode.TenFramesPerMinute => 5990,
            VideoRecordingMode.KeysFrames         => 110,
            VideoRecordingMode.AllFrames          => 1,
            _                                     => 1,
        };
    }

    /// <summary>
    /// The thresholds are the values ToTimegap emits, so each mode round-trips: 110 returns
    /// KeysFrames, 5990 TenFramesPerMinute, 59990 OneFramePerMinute, -1 Disabled and 1 AllFrames. A
    /// value between thresholds takes the highest threshold it has reached, so 3000 gives
    /// KeysFrames.
    /// </summary>
    internal static VideoRecordingMode FromTimegap(int timegap)
    {
        if (timegap < 0)
            return VideoRecordingMode.Disabled;

        if (timegap < 110)
            return VideoRecordingMode.AllFrames;

        if (timegap < 5990)
            return VideoRecordingMode.KeysFrames;

        if (timegap < 59990)
            return VideoRecordingMode.TenFramesPerMinute;

        return VideoRecordingMode.OneFramePerMinute;
    }

    public record DTO(IReadOnlyList<TimeZoneMode> TimeZoneModes, TimeSpan AnalyticFramePreemption);

    /// <summary>
    /// Handlers attached in the constructor are detached from the same objects in Dispose; the
    /// audio handler is attached only when GetAudio returns properties for the channel.
    /// </summary>
    private class Watcher : PropertyWatcherBase
    {
        private readonly TelreRexChannel _channel;

        public Watcher(TelreRexChannel channel)
        {
            _channel = channel;

            _channel.PropertyChanged += ChannelOnPropertyChanged;
            _channel.MotionSkip.PropertyChanged += SomePropertiesOnPropertyChanged;
            _channel.PredDetSkip.PropertyChanged += SomePropertiesOnPropertyChanged;
            _channel.DetSkip.PropertyChanged += SomePropertiesOnPropertyChanged;
            _channel.VaRec.PropertyChanged += SomePropertiesOnPropertyChanged;
            _channel.PrevRecTime.PropertyChanged += SomePropertiesOnPropertyChanged;
            _channel.AlarmDelay.PropertyChanged += SomePropertiesOnPropertyChanged;

            var audioProperties = GetAudio(_channel);
            if (audioProperties != null)
                audioProperties.IsRecorded.PropertyChanged += AudioOnIsRecordedChanged;
        }

        private AudioInputProperties? GetAudio(TelreRexChannel channel)
        {
            return _channel.Server.Audio[channel.ChannelID];
        }

        /// <summary>
        /// A change in any of the per-zone arrays is forwarded unfiltered, with its original sender
        /// and arguments.
        /// </summary>
        private void SomePropertiesOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            InvokePropertyChanged(sender, args);
        }

        public override void Dispose()
        {
            var audioProperties = GetAudio(_channel);
            if (audioProperties != null)
                audioProperties.IsRecorded.PropertyChanged -= AudioOnIsRecordedChanged;

            _channel.PropertyChanged -= ChannelOnPropertyChanged;
            _channel.MotionSkip.PropertyChanged -= SomePropertiesOnPropertyChanged;
            _channel.PredDetSkip.PropertyChanged -= SomePropertiesOnPropertyChanged;
            _channel.DetSkip.PropertyChanged -= SomePropertiesOnPropertyChanged;
            _channel.VaRec.PropertyChanged -= SomePropertiesOnPropertyChanged;
            _channel.PrevRecTime.PropertyChanged -= SomePropertiesOnPropertyChanged;
            _channel.AlarmDelay.PropertyChanged -= SomePropertiesOnPropertyChanged;

            base.Dispose();
        }

        private void ChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            // Of the channel's own properties, only VaRecTimeshift is forwarded, since it backs
            // AnalyticFramePreemption.
            if (args.PropertyName == nameof(TelreRexChannel.VaRecTimeshift))
                InvokePropertyChanged(sender, args);
        }

        private void AudioOnIsRecordedChanged(object? sender, PropertyChangedEventArgs args)
        {
            InvokePropertyChanged(sender, args);
        }
    }
}
