/*
 * A track with an ID that is updated from analytics events and holds a FIFO queue of nodes and a
 * deletion time.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Client.ViewModels
{
    public interface IEventTrack
    {
        string ID { get; }
     
        DateTime DeletedTime { get; }

        Queue<TrackNode> Nodes { get; }

        void Update(AnalyticsEventViewModel ev);
    }
}
