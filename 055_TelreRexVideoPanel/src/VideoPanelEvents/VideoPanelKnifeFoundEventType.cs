/*
 * Event type bound to KnifeFoundEvent; all its matching and naming come from the generic base.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelKnifeFoundEventType : VideoPanelAnalyticsEventType<KnifeFoundEvent>
{
}
