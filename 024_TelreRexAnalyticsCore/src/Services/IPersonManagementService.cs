/*
 * Manages persons on top of group management, so one implementation serves both. It covers reading
 * single, all or selected persons, adding, editing with or without a photo, and deleting and
 * restoring. It also covers trace lookup, history, recognition and attribute edits, recent face
 * events, and deleting a trace. Every call is asynchronous and takes a cancellation token.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IPersonManagementService : IPersonGroupManagementService
{
    Task<FaceClassProperties> GetPersonAsync(GetPersonDataRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<FaceClassProperties>> GetAllPersonsAsync(GetAllPersonsRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<FaceClassProperties>> GetPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the Guid of the newly added person.
    /// </summary>
    Task<Guid> AddPersonAsync(PersonAddRequest request, CancellationToken cancellationToken);

    Task EditPersonAsync(EditPersonRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Takes the same request type as EditPersonAsync; the separate method exists for edits that
    /// include a photo.
    /// </summary>
    Task EditPersonWithPhotoAsync(EditPersonRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Delete and restore take the same ModifyObjectRequest, which identifies the target person.
    /// </summary>
    Task DeletePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken);

    Task RestorePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Returns only trace Guids, whereas GetTracesAsync returns full ObjectAppearance records.
    /// </summary>
    Task<IReadOnlyList<Guid>> FindTracesAsync(FindFacesRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<ObjectAppearance>> GetTracesAsync(GetFaceTracesRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<HistoryAppearance>> GetHistoryAsync(HistoryRequest request, CancellationToken cancellationToken);

    Task EditRecognitionAsync(ModifyAppearanceRequest request, CancellationToken cancellationToken);

    Task EditFaceAttributesAsync(ModifyAttributesRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<ObjectAppearance>> GetRecentFaceEventsAsync(RecentEventsRequest request, CancellationToken cancellationToken);

    Task DeleteTraceAsync(Guid traceID, CancellationToken cancellationToken);
}
