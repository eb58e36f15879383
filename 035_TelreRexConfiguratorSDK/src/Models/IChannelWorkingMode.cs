/*
 * Channel recording schedule as a list of per-time-zone settings, plus an optional analytic frame
 * preemption and a list of prerecording values.
 */
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models;

public interface IChannelWorkingMode : ISettings
{
    IReadOnlyList<ITimeZoneRecordingSettings> TimeZoneModes { get; }
    TimeSpan? AnalyticFramePreemption { get; set; }
    IReadOnlyList<TimeSpan> PrerecordingPossibleValues { get; }
}
