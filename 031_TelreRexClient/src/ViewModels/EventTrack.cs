/*
 * Base for the track of one analytics event, keyed by the event's ID. It collects timed nodes in
 * arrival order, and each subclass's Update appends a node and moves DeletedTime forward.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace TelreRex.Client.ViewModels
{
    public abstract class EventTrack : IEventTrack
    {
        public string ID { get; }
        public Queue<TrackNode> Nodes { get; } = new Queue<TrackNode>();
        public DateTime DeletedTime { get; protected set; }

        public EventTrack(AnalyticsEventViewModel ev)
        {
            ID = ev.ID;
        }

        public abstract void Update(AnalyticsEventViewModel ev);
    }
}
