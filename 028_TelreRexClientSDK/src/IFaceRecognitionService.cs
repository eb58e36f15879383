/*
 * Resolves face-recognition access for one server marker, for a set of markers, or for every
 * active recognizer.
 */
using System.Collections.Generic;

namespace TelreRex.Client.SDK;

public interface IFaceRecognitionService
{
    IFaceRecognition TryGetRecognition(Marker serverMarker);
    IEnumerable<IFaceRecognition> GetRecognitions(IEnumerable<Marker> serverMarkers);
    IEnumerable<IFaceRecognition> GetActiveRecognizers();
}
