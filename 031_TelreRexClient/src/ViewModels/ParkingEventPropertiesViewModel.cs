using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The entry or exit side of a parking: when, where and by which trace. IsReal tells a side that
    /// a recognition saw (it has a trace) from one that was only recorded.
    /// </summary>
    public class ParkingEventPropertiesViewModel
    {
        public ParkingEventPropertiesViewModel(ParkingProperties properties, string channelName)
        {
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
            ChannelName = channelName;
        }

        public ParkingProperties Properties { get; }

        public DateTime Timestamp => Properties.Timestamp;

        public string TraceID => Properties.TraceID;

        public Marker SourceChannel => Properties.SourceChannel;

        public string ChannelName { get; }

        public bool IsReal => TraceID != null;
    }
}
