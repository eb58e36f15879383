/*
 * Disposable session that matches one face against a batch of identified objects at a requested
 * percentage and yields Guids. AvailableBatchSize reports its batch capacity.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IMatchingSession : IDisposable
{
    IEnumerable<Guid> Match(
        IReadOnlyList<IdentifiedObject> batch,
        FaceIdentificationProperties face,
        Single requestPercent,
        CancellationToken cancellationToken);

    Int32 AvailableBatchSize { get; }
}
