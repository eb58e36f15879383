/*
 * Describes a video panel input pin as a device setting. It stores which pin marker to watch,
 * offers only the pin connected and disconnected event types, and starts on connected.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.Profile
{
    [DataContract(Namespace = "")]
    public class VideoPanelPinSettings : VideoPanelDeviceSettings
    {
        /// <summary>
        /// The DataMember attribute sits on the field, so serialization reads and writes the field
        /// directly and bypasses SetProperty.
        /// </summary>
        [DataMember(Name = "PinMarker")] private Marker _pinMarker;

        public Marker PinMarker
        {
            get => _pinMarker;
            set => SetProperty(ref _pinMarker, value, "PinMarker");
        }

        public override IReadOnlyList<IVideoPanelDeviceEventType> GetAvailableEventTypes()
        {
            return new IVideoPanelDeviceEventType[]
            {
                new VideoPanelPinConnectedEventType(),
                new VideoPanelPinDisconnectedEventType()
            };
        }

        protected override IVideoPanelDeviceEventType CreateDefaultEventType()
        {
            // Initial value
            return new VideoPanelPinConnectedEventType();
        }

        /// <summary>
        /// The copy gets the same EventType object as the source, so both share one event type
        /// instance. The markers and VideoPanelID are assigned as they stand.
        /// </summary>
        public override VideoPanelDeviceSettings Clone()
        {
            return new VideoPanelPinSettings
            {
                EventType = EventType,
                SourceMarker = SourceMarker,
                PinMarker = PinMarker,
                VideoPanelID = VideoPanelID
            };
        }
    }
}
