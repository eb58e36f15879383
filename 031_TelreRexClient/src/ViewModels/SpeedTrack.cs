/*
 * Track for speed-detection events. Each matching event replaces the shown speed, the units
 * settings used to display it and the description, adds the event's region as a node, and moves
 * expiry to 2 seconds after that event. Events of other types are ignored, so if the first event
 * is not a speed event the track stays empty.
 */
using System;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Play;

namespace TelreRex.Client.ViewModels
{
    public sealed class SpeedTrack : EventTrack
    {
        public string Description { get; private set; }

        public Speed Speed { get; private set; }
        public MeasurementUnitsSettings UnitsSettings { get; private set; }

        public TimeSpan ExtraTime { get; } = TimeSpan.FromSeconds(2);

        public SpeedTrack(AnalyticsEventViewModel ev) : base(ev)
        {
            Update(ev);
        }

        public override void Update(AnalyticsEventViewModel ev)
        {
            if (!(ev.Event is SpeedDetectedEvent speedDetectedEvent))
            {
                return;
            }

            Speed = speedDetectedEvent.Speed;
            // The units are taken from the view model rather than from the event.
            UnitsSettings = ev.UnitsSettings;

            Nodes.Enqueue(new TrackRectNode(speedDetectedEvent.Timestamp, speedDetectedEvent.Region.ToWpfRect()));
            Description = EventTypeDefaultNames.GetName(ev);
            DeletedTime = speedDetectedEvent.Timestamp + ExtraTime;
        }
    }
}
