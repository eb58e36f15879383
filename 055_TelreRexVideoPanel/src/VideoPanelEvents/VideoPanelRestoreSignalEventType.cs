using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    [DataContract(Namespace = "")]
    internal class VideoPanelRestoreSignalEventType : VideoPanelDeviceEventType<ChannelRestoreSignal>
    {
    }
}
