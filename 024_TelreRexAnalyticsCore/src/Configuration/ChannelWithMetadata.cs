/*
 * Wraps a Channel together with an integer id and a licence flag, and forwards the channel's
 * settings and lookups so callers can read them without reaching into Channel.
 */
namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// Record equality compares Channel, ChannelId and IsLicensed, so wrappers of equal channels with
/// different ids are not equal.
/// </summary>
public record ChannelWithMetadata(Channel Channel, int ChannelId, bool IsLicensed) 
{
    public VideoSourcePreferences GetSourcePreferences() => this.Channel.GetSourcePreferences();
    
    public IReadOnlyList<string> GetEngines() => this.Channel.GetEngines();
    
    public string Name => this.Channel.Name;
    
    public bool IsEnabled => this.Channel.IsEnabled;
    
    public SourceSection Source => this.Channel.Source;
    
    public AnalyticsSettings Analytics => this.Channel.Analytics;
    
    public IReadOnlyList<Guid> ChannelsGroupsIds => this.Channel.ChannelsGroupsIds;
    
    public ChannelAutomationSettings Automation => this.Channel.Automation;
    
    public ReactionOnPinStateSettings ReactionOnPinState => this.Channel.ReactionOnPinState;
    
    public PostProcessingSettings PostProcessing => this.Channel.PostProcessing;
}
