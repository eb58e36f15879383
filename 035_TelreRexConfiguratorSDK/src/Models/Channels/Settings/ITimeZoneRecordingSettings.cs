/*
 * Recording settings for one time zone bounded by ZoneStart and ZoneEnd, which are read-only.
 * Every mode, flag and time is nullable. The three modes and the two times each come with a list
 * of allowed values.
 */
using TelreRex.Settings;
using System.ComponentModel;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public interface ITimeZoneRecordingSettings : INotifyPropertyChanged
{
    /// <summary>
    /// IsExpanded is the only settable member that is not nullable.
    /// </summary>
    bool IsExpanded { get; set; }
    TimeSpan ZoneStart { get; }
    TimeSpan ZoneEnd { get; }

    VideoRecordingMode? Permanent { get; set; }
    IReadOnlyList<VideoRecordingMode> PermanentPossibleValues { get; }
    VideoRecordingMode? Motion { get; set; }
    IReadOnlyList<VideoRecordingMode> MotionPossibleValues { get; }
    VideoRecordingMode? Alarm { get; set; }
    IReadOnlyList<VideoRecordingMode> AlarmPossibleValues { get; }
    bool? IsAudioRecorded { get; set; }
    bool? IsAnalyticsRecorded { get; set; }
    TimeSpan? AlarmPrerecordingTime { get; set; }
    TimeSpan? AlarmHoldTime { get; set; }

    IReadOnlyList<TimeSpan> PrerecordingPossibleValues { get; }

    IReadOnlyList<TimeSpan> AlarmHoldPossibleValues { get; }
}
