namespace TelreRex.Analytics.Core;

/// <summary>
/// Event and metadata source
/// </summary>
public interface IAnalyticsResultSource : IDisposable
{
    void Initialize(ChannelSourceInfo sourceConfiguration);
    /// <summary>
    /// Results are streamed, and cancelling the token is how a caller ends enumeration.
    /// </summary>
    IAsyncEnumerable<AnalyticsProcessorResult> ProcessAsync(CancellationToken cancellationToken);
}
