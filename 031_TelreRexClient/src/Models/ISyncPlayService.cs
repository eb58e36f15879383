using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Plays the archive of all the cells of a grid in step (SyncPlayService).
/// </summary>
public interface ISyncPlayService : IPlayerModel, IDisposableAsync
{
    event EventHandler<DateTime> PositionChanged;

    ArchiveVideoProcessingCollection VideoProcessingCollection { get; }

    /// <summary>
    /// Brings a player that (re)started to the common position and state.
    /// </summary>
    Task SyncPlayerAsync(ArchivePlayer channel);

    /// <summary>
    /// Runs the task of each archive subscription on its queue.
    /// </summary>
    Task ScheduleForeachSubscription(Func<IArchiveInteraction, Task> taskGenerator);

    Task SetPositionAsync(DateTime position, CancellationToken cancellationToken);
}
