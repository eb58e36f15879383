namespace TelreRex.Analytics.Core;

/// <summary>
/// Reports the migration outcome as separate failed, successful and total counts, plus progress.
/// </summary>
public interface IMigrationProgressResult
{
    int GetFailedObjectsCount();

    int GetSuccessfulObjectsCount();

    int GetTotalObjectsCount();

    int GetProgress();
}
