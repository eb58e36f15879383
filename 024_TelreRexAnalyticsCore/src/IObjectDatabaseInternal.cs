/*
 * Declares the full face object store. It extends the recognizer database and the face migration
 * contract with person operations (get, add, edit, delete, restore), edits of recognitions and
 * face attributes, and group list updates. It also declares queries over face traces, history,
 * match properties, identifications, groups, persons, recent events and event infos, and clearing
 * all face data. Every member except the event and GetIdentifications is async with a cancellation
 * token. GetIdentifications is the one synchronous query, and it returns a StorageResult.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IObjectDatabaseInternal :
    IRecognizerDatabase,
    IMigrationFaceDatabase
{
    /// <summary>
    /// A plain EventHandler, so its signature carries no typed payload about what changed.
    /// </summary>
    event EventHandler IdentifiedChanged;
    
    Task<FaceClassProperties> GetPersonAsync(GetPersonDataRequest request,
        CancellationToken cancellationToken);
    Task<Guid> AddPersonAsync(IdentifiedPersonAddRequest request,
        CancellationToken cancellationToken);
    Task DeletePersonAsync(ModifyObjectRequest request,
        CancellationToken cancellationToken);
    Task RestorePersonAsync(ModifyObjectRequest request,
        CancellationToken cancellationToken);
    /// <summary>
    /// One of two edit paths: this takes an EditPersonRequest, while the next takes an
    /// IdentifiedPersonEditRequest.
    /// </summary>
    Task EditPersonAsync(EditPersonRequest request,
        CancellationToken cancellationToken);
    Task EditPersonWithPhotoAsync(IdentifiedPersonEditRequest request,
        CancellationToken cancellationToken);
    Task EditRecognitionAsync(ModifyAppearanceRequest request,
        CancellationToken cancellationToken);
    Task EditFaceAttributesAsync(ModifyAttributesRequest request,
        CancellationToken cancellationToken);
    Task UpdateGroupListAsync(UpdateGroupsRequest request,
        CancellationToken cancellationToken);
    /// <summary>
    /// Returns trace ids, not appearance objects.
    /// </summary>
    Task<IReadOnlyList<Guid>> FindFaceTracesAsync(FindFacesRequest request,
        CancellationToken cancellationToken);
    Task<IReadOnlyList<ObjectAppearance>> GetFaceTracesAsync(GetFaceTracesRequest request,
        CancellationToken cancellationToken);
    Task<IReadOnlyList<HistoryAppearance>> GetHistoryAsync(HistoryRequest request,
        CancellationToken cancellationToken);
    /// <summary>
    /// Takes a method name as a string, as GetIdentifications and GetEventInfosAsync also do.
    /// </summary>
    Task<IReadOnlyList<MatchProperties>> GetMatchPropertiesAsync(
        Guid traceID, string methodName, CancellationToken cancellationToken);
    /// <summary>
    /// Filters by a start and end time and a list of channel markers.
    /// </summary>
    StorageResult<IdentifiedObject> GetIdentifications(
        DateTime start, DateTime end, IReadOnlyList<ChannelMarker> channels, string methodName);
    Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(CancellationToken cancellationToken);
    Task<IReadOnlyList<FaceClassProperties>> GetAllPersonsAsync(
        GetAllPersonsRequest request, CancellationToken cancellationToken);
    Task<IReadOnlyList<ObjectAppearance>> GetRecentFaceEventsAsync(
        RecentEventsRequest request, CancellationToken cancellationToken);
    /// <summary>
    /// Takes no filter, only a cancellation token.
    /// </summary>
    Task ClearFaceDataAsync(CancellationToken cancellationToken);
    Task<IReadOnlyList<FaceClassProperties>> GetPersonsAsync(
        GetPersonsRequest request, CancellationToken cancellationToken);
    Task DeleteTraceAsync(Guid traceID, CancellationToken cancellationToken);
    Task<IReadOnlyList<TraceInfo>> GetEventInfosAsync(
        UniquePersonRequest request, string methodName, CancellationToken cancellationToken);
}
