using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	/// <summary>
	/// Makes a Person pose event, with the pose drawn only from the flags enabled in the settings.
	/// </summary>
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
			var variants = new List<PersonPose>();
			// None is added only when no flag is set, so the variant list is never empty for known
			// flags.
			if (_settings.Poses == PersonPose.None) variants.Add(PersonPose.None);
			if ((_settings.Poses & PersonPose.Standing) > 0) variants.Add(PersonPose.Standing);
			if ((_settings.Poses & PersonPose.StandUp) > 0) variants.Add(PersonPose.StandUp);
			if ((_settings.Poses & PersonPose.Lie) > 0) variants.Add(PersonPose.Lie);

			var pose = _random.RandomPercent(0, variants.Count);
			var ev = new PoseDetectedEvent
			{
				Pose = variants[pose],
				PoseConfidence = _random.RandomPercent(0,101) / 100f,

				EventTime = timestamp,
				Region = _random.RandomRect(),
				ID = Guid.NewGuid(),

				ClassConfidence = _random.RandomFloat(0,1),
				ClassType = ObjectClassType.Person,
				ObjectID = _random.RandomID(),
			};
			
			return ev;
		}		
	}
	
}
