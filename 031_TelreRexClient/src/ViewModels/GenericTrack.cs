/*
 * Track for event kinds that have no dedicated track. It draws region rectangles and expires
 * ExtraTime after the latest event.
 */
using System;
using System.Windows;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    public sealed class GenericTrack : EventTrack
    {
        private TimeSpan ExtraTime { get; }

        private bool TimestampCorrect { get; set; }

        public string Description { get; }

        public GenericTrack(AnalyticsEventViewModel ev, TimeSpan extraTime) : base(ev)
        {
            // Removed and left events start with an untrusted timestamp, so their first UpdateTime
            // call resets the expiry. For all other events, UpdateTime does nothing.
            if (ev.Event is ObjectRemovedEvent || ev.Event is ObjectLeftEvent)
            {
                TimestampCorrect = false;
            }
            else
            {
                TimestampCorrect = true;
            }

            // ExtraTime must be assigned before Update runs, or the first DeletedTime would use a
            // zero span.
            ExtraTime = extraTime;
            Description = Models.Analytics.EventTypeDefaultNames.GetName(ev);

            Update(ev);
        }

        public override void Update(AnalyticsEventViewModel ev)
        {
            Nodes.Enqueue(new TrackRectNode(ev.Timestamp, ev.Region));
            DeletedTime = ev.Timestamp + ExtraTime;
        }

        public void UpdateTime(DateTime date)
        {
            if (!TimestampCorrect)
            {
                // Example: with ExtraTime of 5 s, UpdateTime(t) gives DeletedTime t + 5 s, and
                // later calls leave it unchanged.
                DeletedTime = date + ExtraTime;
                TimestampCorrect = true;
            }
        }
    }
}
