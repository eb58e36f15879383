/*
 * Generic lookup of recognizers by server marker, by channels, or all active ones; it is covariant
 * in the recognizer type.
 */
using System.Collections.Generic;

namespace TelreRex.Client.SDK;

public interface IRecognizerService<out TRecognizer>
{
    TRecognizer TryGetCodeRecognition(Marker serverMarker);
    IEnumerable<TRecognizer> GetActiveRecognizers(IEnumerable<IServerChannel> channels);
    IEnumerable<TRecognizer> GetAllActiveRecognizers();
}
