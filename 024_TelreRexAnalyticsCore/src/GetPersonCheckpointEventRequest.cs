namespace TelreRex.Analytics.Core;

/// <summary>
/// Sessions by their ids.
/// </summary>
public sealed class GetPersonCheckpointEventRequest
{
    public IReadOnlyList<Guid> Sessions { get; init; } = Array.Empty<Guid>();
}
