/*
 * Event type bound to CodeNotFoundEvent that adds nothing to its generic analytics base class.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelCodeNotFoundEventType : VideoPanelAnalyticsEventType<CodeNotFoundEvent>
{
}
