/*
 * Produces random loitering demo events from the Rc loitering settings. Each Create call returns
 * the same HumanLoiteringEvent shape as the plain loitering generator: an area index drawn from
 * the configured area count, a random loitering time, region and object ID, a new GUID and the
 * caller's timestamp.
 */
using TelreRex.Analytics.Core;
using System;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class HumanRcLoiteringEventGenerator : IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly RcLoiteringDetectorSettings _settings;

		public HumanRcLoiteringEventGenerator(RcLoiteringDetectorSettings settings)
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
				LoiteringTime = _random.RandomTimeSpan(0, 5000),

				EventTime = timestamp,
				Region = _random.RandomRect(),
				ID = Guid.NewGuid(),

				ObjectID = _random.RandomID(),
			};
		}
	}
}
