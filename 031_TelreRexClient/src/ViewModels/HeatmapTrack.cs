/*
 * Track of heatmap pictures. Each update adds the event's picture as a frame node and keeps the
 * track for 10 seconds after the newest frame. ExtraTime's initializer runs before the base
 * constructor, so the value is set when the constructor calls Update.
 */
using System;
using TelreRex.Client.Models.Analytics;

namespace TelreRex.Client.ViewModels
{
    public sealed class HeatmapTrack : EventTrack
    {
        public TimeSpan ExtraTime { get; } = TimeSpan.FromSeconds(10);

        public HeatmapTrack(AnalyticsEventViewModel ev) : base(ev)
        {
            Update(ev);
        }

        public override void Update(AnalyticsEventViewModel ev)
        {
            Nodes.Enqueue(new TrackFrameNode(ev.Timestamp, ev.Picture));
            DeletedTime = ev.Timestamp + ExtraTime;
        }
    }
}
