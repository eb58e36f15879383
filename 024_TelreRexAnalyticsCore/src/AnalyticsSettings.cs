/*
 * Bundles scene, general, analysis and detector settings into one record whose constructor fills
 * every member, so none starts out null.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public record AnalyticsSettings
	{
		public SceneSettings Scene
		{
			get;
			set;
		}

		public GeneralSettings General
		{
			get;
			set;
		}

		public AnalyseSettings Analyse
		{
			get;
			set;
		}

		public IReadOnlyList<DetectorSettings> Detectors
		{
			get;
			set;
		}

		public AnalyticsSettings()
		{
			// An empty array rather than null, so callers can enumerate Detectors without a null
			// check.
			Detectors = Array.Empty<DetectorSettings>();
			Scene = new SceneSettings();
			General = new GeneralSettings();
			Analyse = new AnalyseSettings();
		}
	}
}
