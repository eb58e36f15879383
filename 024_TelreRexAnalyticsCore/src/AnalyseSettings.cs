/*
 * Groups per-analysis options as a record, so two instances compare equal when every property
 * value matches; the constructor fills in defaults for all but two of the flags.
 */
namespace TelreRex.Analytics.Core
{
	public record AnalyseSettings
	{
		public AnalysisFrameRate FrameRate
		{
			get;
			set;
		}

		public int FrameNumber
		{
			get;
			set;
		}

		public AnalysisFrameScale FrameScale
		{
			get;
			set;
		}

		public bool SceneChangeAnalysis
		{
			get;
			set;
		}

		public ShadowAnalyseType Shadows
		{
			get;
			set;
		}

		public LightsAnalyseType Lights
		{
			get;
			set;
		}

		public RegionAnalyseType ClassRegion
		{
			get;
			set;
		}

		public bool NeuroTracking
		{
			get;
			set;
		}

		public bool DynamicMode
		{
			get;
			set;
		}

		public bool NeuroTracking3D
		{
			get;
			set;
		}

		public bool SkeletonTracking
		{
			get;
			set;
		}

		/// <summary>
		/// NeuroTracking3D and SkeletonTracking are not assigned here, so they start as false, the
		/// bool default, the same as the flags set to false explicitly.
		/// </summary>
		public AnalyseSettings()
		{
			FrameRate = AnalysisFrameRate.Auto;
			FrameNumber = 10;
			FrameScale = AnalysisFrameScale.Optimal;
			SceneChangeAnalysis = false;
			Shadows = ShadowAnalyseType.Default;
			Lights = LightsAnalyseType.Default;
			ClassRegion = RegionAnalyseType.Default;
			NeuroTracking = false;
			DynamicMode = false;
		}
	}
}
