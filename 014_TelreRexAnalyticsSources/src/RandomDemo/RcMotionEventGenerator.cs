/*
 * Produces random motion demo events whose object class is drawn from the class flags in the Rc
 * neuro-motion settings. Create sets the timestamp, region, GUID and a confidence scaled from a
 * whole-number draw, and calls TryGetRandomObjectClass for the class. That method expands the
 * flags mask into a list of candidate classes in a fixed order and returns the one at a random
 * index.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class RcMotionEventGenerator : IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly RcNeuroMotionDetectorSettings _settings;

		public RcMotionEventGenerator(RcNeuroMotionDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		public AnalyticsEvent Create(DateTime timestamp)
		{
			return new MotionDetectedEvent
			{
				EventTime = timestamp,
				Region = _random.RandomRect(),
				ID = Guid.NewGuid(),

				ClassType = TryGetRandomObjectClass((ObjectClassType)_settings.Classes),
				ClassConfidence = _random.RandomPercent(0, 101) / 100f,
			};
		}

		private ObjectClassType TryGetRandomObjectClass(ObjectClassType selectedClasses)
		{
			var classTypes = new List<ObjectClassType>();
			// Unclassified is added when the mask is empty or holds none of the tested classes, so
			// such a mask gives Unclassified instead of an empty list.
			if (selectedClasses == ObjectClassType.Unclassified) classTypes.Add(ObjectClassType.Unclassified);
			// A class is added only when all of its bits are set in the mask. A mask holding
			// several classes yields them in the order of these checks, and each has an equal
			// chance of being drawn.
			if ((selectedClasses & ObjectClassType.Vehicle) == ObjectClassType.Vehicle) classTypes.Add(ObjectClassType.Vehicle);
			if ((selectedClasses & ObjectClassType.Truck) == ObjectClassType.Truck) classTypes.Add(ObjectClassType.Truck);
			if ((selectedClasses & ObjectClassType.Bus) == ObjectClassType.Bus) classTypes.Add(ObjectClassType.Bus);
			if ((selectedClasses & ObjectClassType.Bicycle) == ObjectClassType.Bicycle) classTypes.Add(ObjectClassType.Bicycle);
			if ((selectedClasses & ObjectClassType.Motobike) == ObjectClassType.Motobike) classTypes.Add(ObjectClassType.Motobike);
			if ((selectedClasses & ObjectClassType.Airplane) == ObjectClassType.Airplane) classTypes.Add(ObjectClassType.Airplane);
			if ((selectedClasses & ObjectClassType.Pet) == ObjectClassType.Pet) classTypes.Add(ObjectClassType.Pet);
			if ((selectedClasses & ObjectClassType.Cat) == ObjectClassType.Cat) classTypes.Add(ObjectClassType.Cat);
			if ((selectedClasses & ObjectClassType.Dog) == ObjectClassType.Dog) classTypes.Add(ObjectClassType.Dog);
			if ((selectedClasses & ObjectClassType.Waterfowl) == ObjectClassType.Waterfowl) classTypes.Add(ObjectClassType.Waterfowl);
			if ((selectedClasses & ObjectClassType.Yellow) == ObjectClassType.Yellow) classTypes.Add(ObjectClassType.Yellow);
			if ((selectedClasses & ObjectClassType.Bird) == ObjectClassType.Bird) classTypes.Add(ObjectClassType.Bird);
			
			// The list can still be empty here when the mask is non-zero but no tested class has
			// all of its bits set. Adding Unclassified gives the index draw below at least one
			// entry.
			if (classTypes.Count == 0) classTypes.Add(ObjectClassType.Unclassified);

			// The drawn value is used directly as a position in classTypes.
			var item = _random.RandomPercent(0, classTypes.Count);
			return classTypes[item];
		}
	}
}
