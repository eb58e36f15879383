namespace TelreRex.Client.Models;

/// <summary>
/// Makes the synchronous archive playback of a grid (SyncPlayServiceFactory).
/// </summary>
public interface ISyncPlayServiceFactory
{
    /// <summary>
    /// Starts at the last record.
    /// </summary>
    ISyncPlayService Create();

    ISyncPlayService Create(IPlayerInitialPositionStrategy playerInitialPositionStrategy);
}
