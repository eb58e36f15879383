namespace TelreRex.Analytics.Core;

/// <summary>
/// Service responsible for checking video source connection
/// </summary>
public interface ITelreRexConnectionChecker
{
    /// <summary>
    /// The outcome is returned as a result value for the given source string.
    /// </summary>
    Task<VideoSourceConnectionCheckResult> CheckAsync(String source, CancellationToken cancellationToken);
}
