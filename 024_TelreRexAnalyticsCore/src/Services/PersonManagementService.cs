/*
 * Serves person, group and face-trace operations by forwarding each request to the object
 * database. Only adding a person and editing with a photo pass through the face identification
 * builder first. That builder turns the request into an identified one before it is stored.
 * Because the builder is lazy, its construction cost is paid on the first such call. Most methods
 * reject a null request before touching the database. The three person queries, GetAllGroupsAsync
 * and DeleteTraceAsync forward their arguments unchecked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.Services;

public class PersonManagementService : IPersonManagementService, IPersonGroupManagementService
{
    private IObjectDatabaseInternal _databaseContext;
    /// <summary>
    /// Lazy, so the recognition engine is created only when a photo must actually be processed.
    /// </summary>
    private readonly Lazy<IFaceIdentificationBuilder> _faceRecognitionService;

    /// <summary>
    /// Both dependencies are required, and passing null for either throws at construction.
    /// </summary>
    public PersonManagementService(IObjectDatabaseInternal databaseContext, Lazy<IFaceIdentificationBuilder> faceRecognitionService)
    {
        _databaseContext = databaseContext ?? throw new ArgumentNullException(nameof(databaseContext));
        _faceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
    }
    /// <summary>
    /// The read queries pass the request straight through, so null handling is left to the database
    /// layer.
    /// </summary>
    public Task<FaceClassProperties?> GetPersonAsync(GetPersonDataRequest request, CancellationToken cancellationToken) => _databaseContext.GetPersonAsync(request, cancellationToken);

    public Task<IReadOnlyList<FaceClassProperties>> GetAllPersonsAsync(GetAllPersonsRequest request, CancellationToken cancellationToken) => _databaseContext.GetAllPersonsAsync(request, cancellationToken);

    public Task<IReadOnlyList<FaceClassProperties>> GetPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken) => _databaseContext.GetPersonsAsync(request, cancellationToken);

    public Task<Guid> AddPersonAsync(PersonAddRequest request, CancellationToken cancellationToken)
    {
        // The null check comes before touching the lazy builder, so a null request never forces
        // the builder to be created.
        ArgumentNullException.ThrowIfNull(request);

        // This method is not async, so an exception from the builder is thrown directly to the
        // caller instead of arriving as a faulted task.
        var identifiedRequest = _faceRecognitionService.Value.BuildIdentifiedRequest(request);
        return _databaseContext.AddPersonAsync(identifiedRequest, cancellationToken);
    }

    public Task EditPersonAsync(EditPersonRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // Unlike EditPersonWithPhotoAsync, this edit skips the identification builder entirely.
        return _databaseContext.EditPersonAsync(request, cancellationToken);
    }

    public Task EditPersonWithPhotoAsync(EditPersonRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Same flow as adding a person: the request is identified first and then stored through
        // the photo-specific database call.
        var identifiedRequest = _faceRecognitionService.Value.BuildIdentifiedRequest(request);
        return _databaseContext.EditPersonWithPhotoAsync(identifiedRequest, cancellationToken);
    }

    public Task DeletePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.DeletePersonAsync(request, cancellationToken);
    }

    public Task RestorePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.RestorePersonAsync(request, cancellationToken);
    }

    public Task<IReadOnlyList<ObjectAppearance>> GetTracesAsync(GetFaceTracesRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // GetTracesAsync maps onto the database's GetFaceTracesAsync and returns full appearance
        // records.
        return _databaseContext.GetFaceTracesAsync(request, cancellationToken);
    }

    public Task<IReadOnlyList<Guid>> FindTracesAsync(FindFacesRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // Only trace IDs are returned; full records come from GetTracesAsync.
        return _databaseContext.FindFaceTracesAsync(request, cancellationToken);
    }

    public Task<IReadOnlyList<HistoryAppearance>> GetHistoryAsync(HistoryRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.GetHistoryAsync(request, cancellationToken);
    }

    public Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(CancellationToken cancellationToken)
    {
        // This call takes no request object, so there is nothing to validate.
        return _databaseContext.GetAllGroupsAsync(cancellationToken);
    }

    public Task UpdateGroupListAsync(UpdateGroupsRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.UpdateGroupListAsync(request, cancellationToken);
    }

    public Task EditRecognitionAsync(ModifyAppearanceRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.EditRecognitionAsync(request, cancellationToken);
    }

    public Task EditFaceAttributesAsync(ModifyAttributesRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.EditFaceAttributesAsync(request, cancellationToken);
    }

    public Task<IReadOnlyList<ObjectAppearance>> GetRecentFaceEventsAsync(RecentEventsRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return _databaseContext.GetRecentFaceEventsAsync(request, cancellationToken);
    }

    /// <summary>
    /// Takes a bare Guid value, so no null check is needed.
    /// </summary>
    public Task DeleteTraceAsync(Guid traceID, CancellationToken cancellationToken) => _databaseContext.DeleteTraceAsync(traceID, cancellationToken);
}
