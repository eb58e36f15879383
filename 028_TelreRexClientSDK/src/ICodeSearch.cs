/*
 * Shared search contract: ICodeRecognition, ICovidVerification and IWagonRecognition all extend it
 * to find events, load them, and fetch the recent recognitions.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface ICodeSearch
{
    /// <summary>
    /// Returns an id response; GetEventsAsync takes a GetEventsRequest to load the events
    /// themselves.
    /// </summary>
    Task<ObjectAppearanceIdResponse> FindEventsAsync(FindCodeEventsRequest request, CancellationToken cancellationToken);
    Task<CodeAppearanceResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken);
    Task<CodeAppearanceResponse> GetRecentEventsAsync(LastCodeRecognitionRequest request, CancellationToken cancellationToken);
}
