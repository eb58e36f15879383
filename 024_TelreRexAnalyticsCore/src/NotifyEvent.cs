/*
 * Abstract service event that adds the time of the notification.
 */
using System;

namespace TelreRex.Analytics.Core
{
	public abstract class NotifyEvent : ServiceEvent
	{
		public DateTime Time { get; set; }
	}
}
