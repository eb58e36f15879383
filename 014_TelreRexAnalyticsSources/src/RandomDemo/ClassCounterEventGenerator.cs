/*
 * Produces random class-counting demo events and checks them against the class limits in the
 * detector settings. The explicit multi-event Create makes one counting event for each of two
 * fixed classes. It then appends a max or min violation event for each matching limit that the
 * drawn value crosses, so one call returns at least two events. The public Create instead returns
 * a single violation event: CreateEvent picks its kind and the class is drawn from the configured
 * limits. Both paths share one RandomThings instance and the settings given to the constructor,
 * which rejects null.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class ClassCounterEventGenerator : IRandomEventGenerator, IRandomMultipleEventGenerator
	{
		private readonly RandomThings _random;
		private readonly ClassCounterDetectorSettings _settings;

		public ClassCounterEventGenerator(ClassCounterDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		/// <summary>
		/// The counting events come first in the returned list, followed by any violation events in
		/// the order the limits are listed.
		/// </summary>
		IReadOnlyList<AnalyticsEvent> IRandomMultipleEventGenerator.Create(DateTime timestamp)
		{
			List<AnalyticsEvent> events = new List<AnalyticsEvent>();
			var personCounting = new ClassCountingNotifyEvent
			{
				ID = Guid.NewGuid(),
				Region = _random.RandomRect(),
				ClassType = ObjectClassType.Truck,
				TrackingTime = _random.RandomTimeSpan(0,5000),
				Time = timestamp,
				Value = _random.RandomPercent(0,5)				
			};

			var carCounting = new ClassCountingNotifyEvent
			{
				ID = Guid.NewGuid(),
				Region = _random.RandomRect(),
				ClassType = ObjectClassType.Vehicle,
				TrackingTime = _random.RandomTimeSpan(0, 5000),
				Time = timestamp,
				Value = _random.RandomPercent(0, 5)
			};

			events.Add(personCounting);
			events.Add(carCounting);

			foreach (ClassLimit limit in _settings.Limits)
			{
				// ToList takes a snapshot because violation events are added to events inside this
				// loop, and adding to a List while enumerating it throws
				// InvalidOperationException. OfType also keeps the newly added violation events
				// from being checked again.
				foreach(var ev in events.OfType<ClassCountingNotifyEvent>().ToList())
				{
					// The limit's ClassType is cast to ObjectClassType so it can be compared with
					// the event's class.
					if((ObjectClassType)limit.ClassType  == ev.ClassType )
					{
						// The comparisons are strict, so a value exactly equal to Max or Min
						// raises nothing. If two limits name the same class, each one that is
						// crossed adds its own violation event.
						if(limit.Limit.Max < ev.Value)
						{
							MaxClassViolatedEvent outOfRage = new MaxClassViolatedEvent
							{
								EventTime = ev.Time,
								Region = ev.Region,
								ID = Guid.NewGuid(),
								ClassType = ev.ClassType,
								TrackingTime = ev.TrackingTime,
								Value = ev.Value
							};

							events.Add(outOfRage);
						}

						if(limit.Limit.Min > ev.Value)
						{
							MinClassViolatedEvent outOfRage = new MinClassViolatedEvent
							{
								EventTime = ev.Time,
								Region = ev.Region,
								ID = Guid.NewGuid(),
								ClassType = ev.ClassType,
								TrackingTime = ev.TrackingTime,
								Value = ev.Value
							};

							events.Add(outOfRage);
						}
					}
				}
			}

			return events;
		}

		public AnalyticsEvent Create(DateTime timestamp)
		{
			var ev = CreateEvent();
			ev.EventTime = timestamp;
			ev.Region = _random.RandomRect();
			ev.ID = Guid.NewGuid();

			// The candidate classes come from the limits, so a class listed by several limits is
			// more likely to be drawn.
			var classTypes = _settings.Limits.Select(x => (ObjectClassType)x.ClassType).ToList();
			// With no limits there is nothing to draw from, so the class falls back to
			// Unclassified.
			ev.ClassType = classTypes.Any() ? _random.RandomElement(classTypes) : ObjectClassType.Unclassified;
			
			ev.TrackingTime = _random.RandomTimeSpan(0,5000);
			ev.Value = _random.RandomPercent(0, 50);

			return ev;
		}

		private ClassViolatedEvent CreateEvent()
		{
			// An outcome of 0 gives a max violation, and 1 or any other value gives a min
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
