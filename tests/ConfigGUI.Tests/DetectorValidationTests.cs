using ConfigGUI.Model.Analytics.Validators;
using Xunit;
using ConfigGUI.Model.Data;
using AnalyticsDetectorType = TelreRex.Analytics.SDK.AnalyticsDetectorType;
using HardhatControlDetectorSettings = TelreRex.Analytics.SDK.HardhatControlDetectorSettings;
using AnalyticsSettings = ConfigGUI.Model.Data.AnalyticsSettings;

namespace ConfigGUI.Tests;

/// <summary>
/// Detector modules saved to the server: before a save, the channel editor checks each
/// detector's recommended channel settings through ValidatorFactory.
/// </summary>
public class DetectorValidationTests
{
    private static string[] FrameRateErrors(int fps)
    {
        var analytics = new AnalyticsSettings
        {
            Scene = new SceneSettings { Camera = new CameraSettings() },
            Analyse = new AnalyseOptions { AnalysisFrameRate = AnalysisFrameRate.UseFps, FrameNumber = fps }
        };
        analytics.Detectors![AnalyticsDetectorType.HardhatControl] = new HardhatControlDetectorSettings();

        var statuses = ValidatorFactory.GetCompositeValidators(analytics.Detectors, analytics,
            new VideoSourceData(1920, 1080, 25, DateTime.Now)).Select(v => v.Validate()).ToArray();

        Assert.Single(statuses);
        return statuses[0].Status.SelectMany(s => s.Errors).Where(e => e.Contains("fps >= 4")).ToArray();
    }

    [Fact]
    public void HardhatNeedsAFixedAnalysisRateOfAtLeastFourFps()
    {
        Assert.NotEmpty(FrameRateErrors(3));
        Assert.Empty(FrameRateErrors(4));
    }
}
