/*
 * Settings section for the visitors report, serialized with DataContract, holding the device list
 * width, the report interval and the selected channel markers. Initialize runs both from the
 * constructor and after deserialization. DataContractSerializer does not run constructors or field
 * initializers, so a missing width would otherwise stay 0 and a missing channel list would stay
 * null.
 */
using TelreRex.Client.SDK;
using System;
using System.Runtime.Serialization;
using TimeSpan = System.TimeSpan;

namespace TelreRex.Reports.Visitors
{
    [DataContract(Namespace = "")]
    public sealed class VisitorsReportSection
    {
        public const string SectionName = "VisitorsReport";

        /// <summary>
        /// The private fields are the serialized members, under the names given, and the properties
        /// only wrap them.
        /// </summary>
        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = 300d;

        [DataMember(Name = "Interval")]
        private TimeSpan _interval;

        [DataMember(Name = "Channels")]
        public Marker[] Channels { get; set; }

        public double DeviceListWidth
        {
            get => this._deviceListWidth;
            set => this._deviceListWidth = value;
        }

        public TimeSpan Interval
        {
            get => this._interval;
            set => this._interval = value;
        }

        public VisitorsReportSection()
        {
            this.Initialize();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // A width that is NaN or effectively zero is reset to the 300 default. Negative and
            // other non-zero widths are kept as they are.
            if (double.IsNaN(this.DeviceListWidth) || Math.Abs(this.DeviceListWidth) < double.Epsilon)
            {
                this.DeviceListWidth = 300d;
            }

            // An absent channel list becomes an empty array, so callers can enumerate Channels
            // without a null check.
            if (this.Channels == null)
            {
                this.Channels = Array.Empty<Marker>();
            }
        }
    }
}
