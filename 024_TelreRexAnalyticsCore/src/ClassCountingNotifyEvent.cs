/*
 * Notification carrying a class-counting result: the object class, count value, tracking time and
 * a frame region.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class ClassCountingNotifyEvent : NotifyEvent, IFrameEvent
    {
        public ObjectClassType ClassType { get; set; }

        public int Value { get; set; }

        public TimeSpan TrackingTime { get; set; }

        /// <summary>
        /// Starts as a zero-size rectangle at the origin until a region is assigned.
        /// </summary>
        private RectangleF _region = new RectangleF(0, 0, 0, 0);

        public RectangleF Region
        {
            get => _region;
            set => _region = value;
        }
    }
}
