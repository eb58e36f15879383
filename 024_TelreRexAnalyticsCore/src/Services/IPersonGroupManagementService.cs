/*
 * Reads all person groups and applies updates to the group list, asynchronously and with
 * cancellation.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IPersonGroupManagementService
{
    Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(CancellationToken cancellationToken);
    Task UpdateGroupListAsync(UpdateGroupsRequest request, CancellationToken cancellationToken);
}
