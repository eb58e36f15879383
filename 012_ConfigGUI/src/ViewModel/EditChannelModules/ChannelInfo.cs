using ConfigGUI.Model.Data;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The channel open in the channel editor, handed to each of its area editors: the channel model
/// they edit, the external source panel's state and, for an external smart camera, the detectors
/// that the camera offers (set by the source editor).
/// </summary>
public sealed class ChannelInfo
{
    public ChannelInfo(AnalyticsChannel analyticsChannel)
    {
        AnalyticsChannel = analyticsChannel;
    }

    public AnalyticsChannel AnalyticsChannel { get; }

    public ExternalSourceState ExternalSourceState { get; } = new();

    /// <summary>
    /// Null while the channel's source is not an external camera.
    /// </summary>
    public AnalyticsDetectorType[]? Detectors { get; set; }
}
