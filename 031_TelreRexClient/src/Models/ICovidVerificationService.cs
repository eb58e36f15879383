using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Finds the QR verification of the connected analytics servers (CovidVerificationService).
/// </summary>
public interface ICovidVerificationService
{
    ICovidVerification TryGetCodeRecognition(Marker serverMarker);

    IEnumerable<ICovidVerification> GetAllActiveRecognizers();

    IEnumerable<ICovidVerification> GetActiveRecognizers(IEnumerable<IServerChannel> channels);
}
