/*
 * Event type bound to StickFoundEvent; all its matching and naming come from the generic base.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelStickFoundEventType : VideoPanelAnalyticsEventType<StickFoundEvent>
{
}
