namespace TelreRex.Client.SDK;

/// <summary>
/// The actions log of a server that keeps none (049's placeholder servers): nothing is recorded.
/// </summary>
public sealed class UserActionsLoggerStub : IUserActionsLogger
{
    public void SnapshotTaken(int channelID, DateTime snapshootTime)
    {
    }
}
