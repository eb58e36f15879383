namespace TelreRex.Client.SDK;

/// <summary>
/// The car recognitions of the connected analytics servers.
/// </summary>
public interface ICarRecognitionService
{
    ICarRecognition TryCarRecognition(Marker serverMarker);

    IEnumerable<ICarRecognition> GetAllActiveRecognizers();

    /// <summary>
    /// The recognitions of the servers that analyse any of the channels.
    /// </summary>
    IEnumerable<ICarRecognition> GetActiveRecognizers(IEnumerable<IServerChannel> channels);
}
