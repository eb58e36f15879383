/*
 * Wraps a notify event with its cached images, frame region and channel number. ClassCountingEvent
 * specializes it for class-counting notifications and adds an alarm id and a channel string.
 */
using System;
using System.Drawing;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core
{
	public abstract class CachedEvent<T> : NotifyEvent
    {
	    public RectangleF Region { get; set; }

	    public int ChannelId { get; set; }

	    public ImagesFromCache Images { get; set; }
		public T Event { get; }
		
        public CachedEvent(T ev, ImagesFromCache images, int channelId)
        {
            Event = ev;
			Images = images;
            ChannelId = channelId;
        }

        /// <summary>
        /// Frees the cached images; when Images is null the call does nothing.
        /// </summary>
        public void Release()
        {
            Images?.Release();
        }
    }

    public class ClassCountingEvent : CachedEvent<ClassCountingNotifyEvent>
    {
        public Guid AlarmId { get; set; }

	    public bool IsSaved { get; set; }

	    public string Channel { get; set; }

        /// <summary>
        /// The cast throws if ev is not a ClassCountingNotifyEvent, and Region keeps its default
        /// value because it is not set here.
        /// </summary>
        public ClassCountingEvent(NotifyEvent ev, ImagesFromCache images, Guid alarmId, int channelId, ChannelMarker channel) 
            : base((ClassCountingNotifyEvent)ev, images, channelId)
        {
            AlarmId = alarmId;
            Channel = channel.AsString();
        }
    }
}
