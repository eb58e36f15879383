using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// The rest of a channel as the server stores it: the source processor, the virtual test, the
/// channel groups, automation, post-processing and the reaction on pin state.
/// </summary>
public partial class Channel
{
    [JsonConstructor]
    public Channel(string name, string uri, bool isEnabled, VirtualTestConfig virtualTest, Guid[] channelsGroupsIds,
        AnalyticsSettings analytics, ChannelAutomationSettings automation, PostProcessingSettings postProcessing,
        ReactionOnPinStateSettings reactionOnPinState, ProcessorSourceType processorType) : this(name)
    {
        Uri = uri;
        IsEnabled = isEnabled;
        VirtualTest = virtualTest;
        ChannelsGroupsIds = channelsGroupsIds;
        Analytics = analytics ?? Analytics;
        Automation = automation;
        PostProcessing = postProcessing;
        ReactionOnPinState = reactionOnPinState;
        ProcessorType = processorType;
    }

    /// <summary>
    /// A copy of another channel under a new name; the settings objects are shared, not cloned.
    /// </summary>
    public Channel(string name, Channel channel)
        : this(name, channel.Uri, channel.IsEnabled, channel.VirtualTest, channel.ChannelsGroupsIds, channel.Analytics,
            channel.Automation, channel.PostProcessing, channel.ReactionOnPinState, channel.ProcessorType)
    {
    }

    public VirtualTestConfig VirtualTest { get; set; }

    public Guid[] ChannelsGroupsIds { get; set; }

    public ChannelAutomationSettings Automation { get; set; } = new();

    public PostProcessingSettings PostProcessing { get; set; }

    public ReactionOnPinStateSettings ReactionOnPinState { get; set; }

    public ProcessorSourceType ProcessorType { get; set; }

    public ExternalSourceSettings ExternalSourceSettings { get; set; }
}
