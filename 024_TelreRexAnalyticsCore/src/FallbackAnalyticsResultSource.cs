/*
 * A placeholder result source used when the real one cannot be created or initialized. Initialize
 * and Dispose do nothing, and ProcessAsync yields results carrying a 10×10 YUV420 image and empty
 * lists until cancelled.
 */
using System.Runtime.CompilerServices;
using TelreRex.Analytics.Core.Types.RasterImage;

namespace TelreRex.Analytics.Core;

public class FallbackAnalyticsResultSource : IAnalyticsResultSource
{
    public void Dispose()
    {
    }

    public void Initialize(ChannelSourceInfo sourceConfiguration)
    {
    }

    public async IAsyncEnumerable<AnalyticsProcessorResult> ProcessAsync(
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            yield return new AnalyticsProcessorResult(
                new AnalyzeFrame(
                    new VideoFrame(RasterImage.Create(10, 10, RasterType.YUV420)), false),
                true,
                [],
                []);
            // Yielding between items keeps the endless loop from completing synchronously and lets
            // the consumer and cancellation run.
            await Task.Yield();
        }
    }
}
