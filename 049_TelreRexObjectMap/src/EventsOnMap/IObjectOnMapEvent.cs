using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;

namespace TelreRex.ObjectMap.EventsOnMap
{
	/// <summary>
	/// <see cref="IEvent"/> model, that shown on <see cref="ObjectMap"/>
	/// </summary>
	public interface IObjectOnMapEvent : IUniqueMarked
	{
		/// <summary>
		/// Original <see cref="IEvent"/>
		/// </summary>
		public AnalyticsEventViewModel OriginalEvent { get; }

		/// <summary>
		/// <see cref="DateTime"/> of event
		/// </summary>
		public DateTime Timestamp { get; }

	}
}
