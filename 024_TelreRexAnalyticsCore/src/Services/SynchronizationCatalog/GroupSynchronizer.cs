/*
 * Copies groups from the entity catalog into two local stores: person groups in the person
 * management service and car groups in the license plate repository. SyncAsync runs a full pass
 * over both stores, and each pass asks the catalog for the group list on its own. Person groups
 * are sent back as one whole list through UpdateGroupListAsync. Car groups are split by ID into
 * add, edit and delete sets, and each set is sent through BatchProcessAsync. InsertGroupAsync,
 * UpdateGroupAsync and DeleteGroupAsync apply a single group change to the car store first and
 * then to the person store, and they log any exception as a warning instead of rethrowing it.
 */
using Microsoft.Extensions.Logging;
using TelreRex.EntityCatalog.SDK;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog;

internal class GroupSynchronizer
{
    private readonly IEntityCatalogClient _catalogClient;
    private readonly ILicensePlateRepository _autoRepository;
    private readonly IPersonManagementService _personRepository;
    private readonly ILogger _logger;

    public GroupSynchronizer(
        IEntityCatalogClient catalogClient,
        ILicensePlateRepository autoRepository,
        IPersonManagementService personRepository,
        ILogger logger)
    {
        _catalogClient = catalogClient;
        _autoRepository = autoRepository;
        _personRepository = personRepository;
        _logger = logger;
    }

    /// <summary>
    /// The person pass runs to completion before the car pass begins. Nothing is caught here, so an
    /// exception in the person pass means the car pass does not run.
    /// </summary>
    public async Task SyncAsync(CancellationToken cancellationToken)
    {
        await SyncPersonGroupsAsync(cancellationToken);
        await SyncCarGroupsAsync(cancellationToken);
    }

    private async Task SyncPersonGroupsAsync(CancellationToken cancellationToken)
    {
        DateTime start = DateTime.UtcNow;
        
        var externalPersonGroups = await _catalogClient.ListGroupsAsync(cancellationToken);
        var existingPersonGroups = await _personRepository.GetAllGroupsAsync(cancellationToken);
        // ToDictionary throws if two local groups share an ID.
        var localGroupsById = existingPersonGroups.ToDictionary(g => g.ID);
        
        // The request holds only groups that the catalog lists. Local person groups that are
        // missing from the catalog are left out of the list sent to UpdateGroupListAsync.
        var groups = externalPersonGroups
            .Select(external =>
            {
                Guid externalId = external.Id;
                
                // Groups already stored locally take the catalog name and color; only groups
                // unknown locally are built new from the catalog.
                if (!localGroupsById.TryGetValue(externalId, out var localGroup))
                {
                    localGroup = new PersonGroup()
                    {
                        ID = externalId,
                        Name = external.Name,
                        Color = SyncUtils.ParseHexColor(external.Color)
                    };
                }
                else
                {
                    // This changes the instance taken from the fetched local list in place, so its
                    // ID and any other fields are kept.
                    localGroup.Name = external.Name;
                    localGroup.Color = SyncUtils.ParseHexColor(external.Color);
                }
                return localGroup;
            })
            .ToList();
        
        var updateRequest = new UpdateGroupsRequest(new UnknownUser()) { Groups = groups };
        await _personRepository.UpdateGroupListAsync(updateRequest, cancellationToken);
        
        // The "Updated" figure is the size of the whole list sent, which includes groups that were
        // newly built.
        _logger.LogInformation(
            "Full Sync PersonGroups: {D}s. " + 
            "Updated: {Updated}",
            (DateTime.UtcNow - start).TotalSeconds,
            updateRequest.Groups.Count);
    }

    private async Task SyncCarGroupsAsync(CancellationToken cancellationToken)
    {
        var start = DateTime.UtcNow;
        
        // This is a second ListGroupsAsync call, so the car pass can see a different catalog state
        // than the person pass did.
        var externalCarModels = await _catalogClient.ListGroupsAsync(cancellationToken);
        var existingCarModels = await _autoRepository.GetAllCarGroupsAsync(cancellationToken);

        List<Guid> externalCarModelsIds = externalCarModels.Select(m => m.Id).ToList();
        List<Guid> existingCarModelsIds = existingCarModels.Select(m => m.ID).ToList();
        
        // For example, with catalog IDs {A, B} and local IDs {B, C}, toAdd is {A}, toUpdate is {B}
        // and toDelete is {C}. Except and Intersect also drop duplicate IDs.
        Guid[] toAdd = externalCarModelsIds.Except(existingCarModelsIds).ToArray();
        Guid[] toUpdate = externalCarModelsIds.Intersect(existingCarModelsIds).ToArray();
        Guid[] toDelete = existingCarModelsIds.Except(externalCarModelsIds).ToArray();
        
        // The logged counts come straight from the values that BatchProcessAsync returns.
        int inserted = await externalCarModels
            .Where(c => toAdd.Contains(c.Id))
            .Select(x => CarGroupRequest.Create(x.Id, SyncUtils.ParseHexColor(x.Color), x.Name))
            .BatchProcessAsync(_autoRepository.AddCarGroupAsync, cancellationToken, _logger);

        // Every matching group is sent with its full name and color, whether or not those values
        // changed.
        int updated = await externalCarModels
            .Where(c => toUpdate.Contains(c.Id))
            .Select(x => CarGroupRequest.Create(x.Id, SyncUtils.ParseHexColor(x.Color), x.Name))
            .BatchProcessAsync(_autoRepository.EditCarGroupAsync, cancellationToken, _logger);
            
        // Delete requests carry only the ID.
        int deleted = await toDelete
            .Select(x => new DeleteRequest(new UnknownUser()) { ID = x })
            .BatchProcessAsync(_autoRepository.DeleteCarGroupAsync, cancellationToken, _logger);
        
        _logger.LogInformation(
            "Full Sync CarGroups: {D}s. " + 
            "Inserted: {Inserted}, Updated: {Updated}, Deleted: {Deleted}",
            (DateTime.UtcNow - start).TotalSeconds, 
            inserted,
            updated,
            deleted);
    }

    /// <summary>
    /// The person store is written as a whole list, so the current groups are read first and the
    /// new group is appended to them. A failure in either step is logged, and a car group that was
    /// already added stays in place.
    /// </summary>
    public async Task InsertGroupAsync(GroupResponse notificationGroup, CancellationToken token)
    {
        try
        {
            // Обработка Marks
            var newCarGroup = CarGroupRequest.Create(
                notificationGroup.Id, 
                SyncUtils.ParseHexColor(notificationGroup.Color), 
                notificationGroup.Name);

            await _autoRepository.AddCarGroupAsync(newCarGroup, token);

            // Обработка PersonGroups
            var existingPersonGroups = (await _personRepository.GetAllGroupsAsync(token)).ToList();
            existingPersonGroups.Add(new PersonGroup
            {
                ID = notificationGroup.Id,
                Name = notificationGroup.Name,
                Color = SyncUtils.ParseHexColor(notificationGroup.Color)
            });
            var updateGroupsRequest = 
                new UpdateGroupsRequest(new UnknownUser()) { Groups = existingPersonGroups };
            await _personRepository.UpdateGroupListAsync(updateGroupsRequest, token);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, 
                "Failed real-time sync for group {GroupId}", notificationGroup.Id);
        }
    }
    
    /// <summary>
    /// A null Name or Color in the change set keeps the stored value. For example, Name "X" with a
    /// null Color renames the group and keeps its color.
    /// </summary>
    public async Task UpdateGroupAsync(Guid groupId, 
        GroupChangeSet notificationGroupChanges, CancellationToken token)
    {
        try
        {
            // Обработка Marks
            var existingCarGroups = await _autoRepository.GetAllCarGroupsAsync(token);
            var existingCarGroup = existingCarGroups.FirstOrDefault(g => g.ID == groupId);
            // This exception is caught below and logged, so neither store is changed.
            if (existingCarGroup == null)
                throw new ArgumentException($"CarGroup '{groupId}' not found!");
        
            var updatedCarGroup = CarGroupRequest.Create(
                groupId,
                notificationGroupChanges.Color != null 
                    ? SyncUtils.ParseHexColor(notificationGroupChanges.Color) 
                    : existingCarGroup.Color,
                notificationGroupChanges.Name ?? existingCarGroup.Name);

            await _autoRepository.EditCarGroupAsync(updatedCarGroup, token);
        
            // Обработка PersonGroups
            var existingPersonGroups = (await _personRepository.GetAllGroupsAsync(token)).ToList();
            // FindIndex returns -1 when the ID is absent. Indexing with -1 then throws, and the
            // catch logs it after the car group edit has already been saved.
            int findIndex = existingPersonGroups.FindIndex(x => x.ID == groupId);
            existingPersonGroups[findIndex].Name = notificationGroupChanges.Name 
                                         ?? existingPersonGroups[findIndex].Name;
            existingPersonGroups[findIndex].Color = notificationGroupChanges.Color != null 
                ? SyncUtils.ParseHexColor(notificationGroupChanges.Color) 
                : existingPersonGroups[findIndex].Color;
            var updateGroupsRequest = 
                new UpdateGroupsRequest(new UnknownUser()) { Groups = existingPersonGroups };
            await _personRepository.UpdateGroupListAsync(updateGroupsRequest, token);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, 
                "Failed real-time sync for group {GroupId}", groupId);
        }
    }
    
    public async Task DeleteGroupAsync(Guid groupId, CancellationToken token)
    {
        try
        {
            // Обработка Marks
            await _autoRepository.DeleteCarGroupAsync(new DeleteRequest(new UnknownUser())
            {
                ID = groupId
            }, token);

            // Обработка PersonGroups
            var existingPersonGroups = (await _personRepository.GetAllGroupsAsync(token)).ToList();
            int findIndex = existingPersonGroups.FindIndex(x => x.ID == groupId);
            // If the group is absent, findIndex is -1 and RemoveAt throws. The catch logs this
            // after the car group delete has already run.
            existingPersonGroups.RemoveAt(findIndex);
            var updateGroupsRequest = 
                new UpdateGroupsRequest(new UnknownUser()) { Groups = existingPersonGroups };
            // The remaining list is sent whole, and the person store gets no separate delete call.
            await _personRepository.UpdateGroupListAsync(updateGroupsRequest, token);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, 
                "Failed real-time sync for group {GroupId}", groupId);
        }
    }
}
