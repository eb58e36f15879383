/*
 * Looks up wagon recognizers by server marker, lists every active one, or lists the active ones
 * for given channels.
 */
using System.Threading.Channels;

namespace TelreRex.Client.SDK;

public interface IWagonRecognitionService {
    IWagonRecognition? TryWagonRecognition(Marker serverMarker);

    IEnumerable<IWagonRecognition> GetAllActiveRecognizers();
    IEnumerable<IWagonRecognition> GetActiveRecognizers(IEnumerable<IServerChannel> channels);
}
