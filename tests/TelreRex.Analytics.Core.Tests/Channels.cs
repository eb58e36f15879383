using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Tests;

internal static class Channels
{
    /// <summary>
    /// A channel of the given number of blank frames with one motion detector of the test engine.
    /// </summary>
    public static Channel OfFrames(int frames) => new()
    {
        Name = "Test",
        Source = new SourceSection { Uri = $"testframes://{frames}" },
        Analytics = new AnalyticsSettings
        {
            Detectors = new TelreRex.Analytics.SDK.DetectorSettings[] { new TelreRex.Analytics.SDK.MotionDetectorSettings { Engine = "TestEngine" } },
        },
    };

    public static async Task<bool> WaitAsync(Func<bool> condition, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                return false;
            await Task.Delay(20);
        }
        return true;
    }
}
