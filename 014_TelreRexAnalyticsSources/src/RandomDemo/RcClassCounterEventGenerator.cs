/*
 * Produces one random class-violation demo event per call from the Rc class-counter settings.
 * CreateEvent picks a max or min violation. Create then fills in its timestamp, region, GUID,
 * tracking time and value, and chooses the class from the configured limits.
 */
using TelreRex.Analytics.Core;
using System;
using System.Linq;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class RcClassCounterEventGenerator : IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly RcClassCounterDetectorSettings _settings;

		public RcClassCounterEventGenerator(RcClassCounterDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		public AnalyticsEvent Create(DateTime timestamp)
		{
			var ev = CreateEvent();
			ev.EventTime = timestamp;
			ev.Region = _random.RandomRect();
			ev.ID = Guid.NewGuid();

			var classTypes = _settings.Limits.Select(x => (ObjectClassType)x.ClassType).ToList();
			// An empty limit list gives Unclassified, because there is no class to draw from.
			ev.ClassType = classTypes.Count != 0 ? _random.RandomElement(classTypes) : ObjectClassType.Unclassified;

			ev.TrackingTime = _random.RandomTimeSpan(0, 5000);
			// The value is drawn on its own and is not compared with any limit bounds.
			ev.Value = _random.RandomPercent(0, 50);

			return ev;
		}

		private ClassViolatedEvent CreateEvent()
		{
			// A draw of 0 maps to a max violation, and 1 or any other value maps to a min
			// violation.
			var selected = _random.RandomPercent(0, 2);
			return selected switch
			{
				0 => new MaxClassViolatedEvent(),
				1 => new MinClassViolatedEvent(),
				_ => new MinClassViolatedEvent(),
			};
		}
	}
}
