/*
 * Track for number-detection events. It keeps the latest number and description, adds the region
 * of each event and expires 10 seconds after the newest one.
 */
using System;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Play;

namespace TelreRex.Client.ViewModels
{
    public sealed class NumberTrack : EventTrack
    {
        public string Description { get; private set; }

        public string Number { get; private set; }

        public TimeSpan ExtraTime { get; } = TimeSpan.FromSeconds(10);

        public NumberTrack(AnalyticsEventViewModel ev) : base(ev)
        {
            Update(ev);
        }

        public override void Update(AnalyticsEventViewModel ev)
        {
            // Events of other types are ignored and leave the track untouched. If the first event
            // is one of them, the track starts with no nodes and DeletedTime stays at
            // DateTime.MinValue.
            if (!(ev.Event is NumberDetectedEvent numberDetectedEvent))
            {
                return;
            }

            Number = numberDetectedEvent.Number;
            // The event's region is converted with ToWpfRect to the WPF Rect that TrackRectNode
            // holds.
            Nodes.Enqueue(new TrackRectNode(numberDetectedEvent.Timestamp, numberDetectedEvent.Region.ToWpfRect()));
            Description = EventTypeDefaultNames.GetName(ev);
            DeletedTime = numberDetectedEvent.Timestamp + ExtraTime;
        }
    }
}
