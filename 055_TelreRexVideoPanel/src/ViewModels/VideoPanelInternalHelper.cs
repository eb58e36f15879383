/*
 * Chooses the event types a video panel can use for a channel from the analytics modules linked to
 * that channel. The event types of every module are flattened in the order the link service
 * returns the modules. The public methods return either the whole list, which is empty when the
 * marker finds no channel, or its first entry with a plain alarm event type as the fallback.
 */
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.ViewModels;

public static class VideoPanelInternalHelper
{
    private static IReadOnlyList<IVideoPanelDeviceEventType> GetAlarmMonitorChannelEvents(
        this AnalyticsModule analyticsModule)
    {
        return AssemblyHelper.GetInstancesByGenericTypes<IVideoPanelDeviceEventType>(
                AnalyticsNames
                    .GetAnalyticsEventTypes(analyticsModule));
    }

    private static List<IVideoPanelDeviceEventType> GetSuitableEventTypes(IReadOnlyList<AnalyticsModule> analyticsModules)
    {
        return analyticsModules.SelectMany(
            m =>
                GetAlarmMonitorChannelEvents(m)
        ).ToList();
    }

    public static IReadOnlyList<IVideoPanelDeviceEventType> GetSuitableEventTypes(
        IChannelsProvider channelsProvider,
        IAnalyticsLinkService linkService,
        Marker marker)
    {
        var channel = channelsProvider.FindAnyChannel(marker);
        if (channel is not null)
            return GetSuitableEventTypes(linkService.GetChannelModules(channel));
        return Array.Empty<IVideoPanelDeviceEventType>();
    }

    public static IVideoPanelDeviceEventType GetSuitableEventType(
        IAnalyticsLinkService linkService,
        IServerChannel channel)
    {
        var eventTypes = GetSuitableEventTypes(linkService.GetChannelModules(channel));
        if (eventTypes.Count > 0)
            return eventTypes[0];
        // This fallback runs when the channel's modules yield no event types, so the caller gets a
        // non-null event type.
        return new VideoPanelDeviceAlarmEventType();
    }
}
