using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// One channel of the server configuration: where its frames come from and what analytics run on
/// them. A record, so the licence limiters derive restricted copies with <c>with</c>.
/// </summary>
public record Channel
{
    public string Name { get; init; }

    public bool IsEnabled { get; init; } = true;

    public SourceSection Source { get; init; } = new SourceSection();

    public AnalyticsSettings Analytics { get; init; } = new AnalyticsSettings();

    public IReadOnlyList<Guid> ChannelsGroupsIds { get; init; } = Array.Empty<Guid>();

    public ChannelAutomationSettings Automation { get; init; }

    public ReactionOnPinStateSettings ReactionOnPinState { get; init; } = ReactionOnPinStateSettings.CreateDefault();

    public PostProcessingSettings PostProcessing { get; init; }

    /// <summary>
    /// Set for a channel whose results come from an outside event source instead of video.
    /// </summary>
    public ExternalSourceSettings ExternalSourceSettings { get; init; }

    public VideoSourcePreferences GetSourcePreferences() => Source?.Preferences ?? VideoSourcePreferences.Default;

    /// <summary>
    /// The engines that the channel's detectors run on, each named once.
    /// </summary>
    public IReadOnlyList<string> GetEngines() =>
        (Analytics?.Detectors ?? Array.Empty<DetectorSettings>()).Select(d => d.Engine).Where(e => e != null).Distinct().ToArray();
}
