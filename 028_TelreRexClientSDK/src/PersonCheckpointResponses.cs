namespace TelreRex.Client.SDK;

/// <summary>
/// The person checkpoint settings a server holds, and how it answered.
/// </summary>
public class GetPersonCheckpointSettingsResponse(IReadOnlyList<PersonCheckpointsSettings> personCheckpointSettings, IResponseStatus status)
{
    public IReadOnlyList<PersonCheckpointsSettings> PersonCheckpointSettings { get; } = personCheckpointSettings;

    public IResponseStatus Status { get; } = status;
}

public class GetPersonCheckpointsSessionsResponse
{
    public IReadOnlyList<PersonCheckpointSessionEvent> Events { get; set; } = [];
}
