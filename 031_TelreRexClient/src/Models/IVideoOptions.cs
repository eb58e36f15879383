namespace TelreRex.Client.Models;

/// <summary>
/// Video display options, kept in the user profile (UserProfileVideoOptions).
/// </summary>
public interface IVideoOptions
{
    bool PreserveAspectRatio { get; set; }
    bool IsUsingDeeperColor { get; set; }
    bool IsShowMotionDetection { get; set; }
    bool IsShowRecState { get; set; }
    bool IsFadeArchiveFrames { get; set; }
    bool BreakConnectionInSuspend { get; set; }
    int? SubstreamThreshold { get; set; }
    bool LowQualityPreprocessing { get; set; }
    bool LowQualityPostprocessing { get; set; }
    bool RotateVideo { get; set; }
}
