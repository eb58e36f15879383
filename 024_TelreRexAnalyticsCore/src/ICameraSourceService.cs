namespace TelreRex.Analytics.Core;

/// <summary>
/// Camera image provider register.
/// Store list of image providers for each source with channelID.
/// As factory, it can provide image on request.
/// </summary>
public interface ICameraSourceService : IDisposable
{
    void Register(Int32 channelID, ICameraImageProvider videoImageProvider);
    void Remove(Int32 channelID);
    /// <summary>
    /// The nullable return means a channel ID may have no registered provider.
    /// </summary>
    ICameraImageProvider? Find(Int32 channelID);
}
