/*
 * Produces random pose demo events for a human object. Create expands the configured pose flags
 * into candidate poses and draws one at random. It returns that pose with a random pose
 * confidence, class confidence, region, GUID and object ID, plus the caller's timestamp.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class PoseDetectorEventGenerator : IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly PoseDetectorSettings _settings;

		public PoseDetectorEventGenerator(PoseDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		public AnalyticsEvent Create(DateTime timestamp)
		{
			var poses = (PersonPose)_settings.Poses;
			var variants = new List<PersonPose>();
			if (poses == PersonPose.Undefined) variants.Add(PersonPose.Undefined);
			// These checks use > 0, so a pose counts when any of its bits overlap the mask, which
			// differs from the all-bits test in the other generators. A mask equal to Undefined on
			// its own gives [Undefined].
			if ((poses & PersonPose.Standing) > 0) variants.Add(PersonPose.Standing);
			if ((poses & PersonPose.StandUp) > 0) variants.Add(PersonPose.StandUp);
			if ((poses & PersonPose.Lying) > 0) variants.Add(PersonPose.Lying);

			// The draw is used as a position in variants, so it has to stay below variants.Count.
			var pose = _random.RandomPercent(0, variants.Count);
			return new PoseDetectedEvent
			{
				Pose = variants[pose],
				PoseConfidence = _random.RandomPercent(0,101) / 100f,

				EventTime = timestamp,
				Region = _random.RandomRect(),
				ID = Guid.NewGuid(),

				ClassConfidence = _random.RandomFloat(0,1),
				ClassType = ObjectClassType.Human,
				ObjectID = _random.RandomID(),
			};
		}		
	}
	
}
