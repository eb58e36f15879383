namespace TelreRex.Client.SDK;

/// <summary>
/// Car groups collected from all servers that recognize plates.
/// </summary>
public interface ICarGroupService
{
    Task<IReadOnlyList<CarGroup>> GetAllGroupsAsync(CancellationToken cancellationToken);
}
