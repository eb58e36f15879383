/*
 * Builds one random loitering demo event for each Create call. The event carries the caller's
 * timestamp, a new GUID, a random region, a random object ID and an area index drawn from the area
 * count in the settings. The settings and their Areas list are read on every call.
 */
using TelreRex.Analytics.Core;
using System;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class HumanLoiteringEventGenerator : IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly LoiteringDetectorSettings _settings;

		public HumanLoiteringEventGenerator(LoiteringDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		public AnalyticsEvent Create(DateTime timestamp)
		{
			return new HumanLoiteringEvent
			{
				AreaID = _random.RandomPercent(0, _settings.Areas.Count - 1),
				LoiteringTime = _random.RandomTimeSpan(0,5000),

				EventTime = timestamp,
				Region = _random.RandomRect(),
				ID = Guid.NewGuid(),

				ObjectID = _random.RandomID(),
			};
		}		
	}
}
