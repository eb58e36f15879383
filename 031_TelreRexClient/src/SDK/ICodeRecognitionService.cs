namespace TelreRex.Client.SDK;

/// <summary>
/// Finds the code recognition of the connected analytics servers (CodeRecognitionService).
/// </summary>
public interface ICodeRecognitionService
{
    ICodeRecognition TryGetCodeRecognition(Marker serverMarker);

    /// <summary>
    /// The recognitions of servers that run a code detector on some channel.
    /// </summary>
    IEnumerable<ICodeRecognition> GetAllActiveRecognizers();

    /// <summary>
    /// The recognitions of servers that run a code detector on one of the channels.
    /// </summary>
    IEnumerable<ICodeRecognition> GetActiveRecognizers(IEnumerable<IServerChannel> channels);
}
