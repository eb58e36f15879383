namespace TelreRex.Client.Models;

public static class PlayerHelper
{
    /// <summary>
    /// Before a player seeks to an event, the server writes out what it still holds in memory, so
    /// that the records of a recent event are in the archive. False when there is no player yet or
    /// the wait was cancelled; a failed flush is shown among the player's errors.
    /// </summary>
    public static async Task<bool> FlushRecordsIfNeededAsync(ArchivePlayer? player, DateTime timestamp, CancellationToken cancellationToken)
    {
        if (player is null || cancellationToken.IsCancellationRequested)
            return false;

        await player.FlushStorageAsync(cancellationToken).ConfigureAwait(true);
        return !cancellationToken.IsCancellationRequested;
    }
}
