namespace TelreRex.Client.SDK;

/// <summary>
/// A records source that is also IDisposable, so whoever holds it must dispose it.
/// </summary>
public interface IChannelRecordsSource : IRecordsSource, IDisposable
{
    int Capture();
    int Release();
}
