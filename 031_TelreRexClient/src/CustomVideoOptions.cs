using TelreRex.Client.Models;

namespace TelreRex.Client;

/// <summary>
/// Video options of a player that shows archive frames on its own (the heat-map report's frame):
/// the user's picture settings, without the motion, recording-state and fading overlays.
/// </summary>
public class CustomVideoOptions : IVideoOptions
{
	public bool PreserveAspectRatio { get; set; }
	public bool IsUsingDeeperColor { get; set; }
	public bool IsShowMotionDetection { get; set; }
	public bool IsShowRecState { get; set; }
	public bool IsFadeArchiveFrames { get; set; }
	public bool BreakConnectionInSuspend { get; set; }
	public int? SubstreamThreshold { get; set; }
	public bool LowQualityPreprocessing { get; set; }
	public bool LowQualityPostprocessing { get; set; }
	public bool RotateVideo { get; set; }

	private CustomVideoOptions() { }

	public static IVideoOptions ForArchive(IVideoOptions current)
	{
		return new CustomVideoOptions
		{
			PreserveAspectRatio = current?.PreserveAspectRatio ?? true,
			IsUsingDeeperColor = current?.IsUsingDeeperColor ?? true,
			BreakConnectionInSuspend = current?.BreakConnectionInSuspend ?? true,
			SubstreamThreshold = current?.SubstreamThreshold,
			LowQualityPreprocessing = current?.LowQualityPreprocessing ?? false,
			LowQualityPostprocessing = current?.LowQualityPostprocessing ?? false,
			RotateVideo = current?.RotateVideo ?? false,
		};
	}
}
