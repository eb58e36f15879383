/*
 * Face-recognition access on an analytics server. It can read one person, optionally with a photo,
 * or all persons for a request, and list the groups. It finds appearance ids and loads those
 * appearances, and finds similar persons from an object or from a photo. It also gets the latest
 * recognitions, edits recognitions and face attributes, adds persons, and reads the recognizer's
 * features.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IFaceRecognition
{
	Task<PersonDataResponse> GetPersonAsync(string personID, bool withPhoto, CancellationToken cancellationToken);
	Task<PersonsDataResponse> GetAllPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken);

    Task<GroupListResponse> GetGroupListAsync(CancellationToken cancellationToken);
    Task<ObjectAppearanceIdResponse> FindPersonsIdAsync(ObjectAppearanceRequest request, CancellationToken cancellationToken);
    Task<ObjectAppearanceResponse> GetPersonsPartAsync(GetEventsRequest request, CancellationToken cancellationToken);
    
    /// <summary>
    /// The two overloads differ only by request type: an object search or a photo search.
    /// </summary>
    Task<ObjectAppearanceResponse> FindSimilarPersonsAsync(ObjectSearchRequest request, CancellationToken cancellationToken);
    Task<ObjectAppearanceResponse> FindSimilarPersonsAsync(PhotoSearchRequest request, CancellationToken cancellationToken);

    Task<ObjectAppearanceResponse> GetLastRecognitionAsync(LastFaceRecognitionRequest request, CancellationToken cancellationToken);
    
    Task<EditRecognitionResponse> EditRecognitionAsync(EditRecognitionRequest request, CancellationToken cancellationToken);
    Task<EditFaceAttributesResponse> EditAttributesAsync(EditFaceAttributesRequest request, CancellationToken cancellationToken);
    Task<PersonDataResponse> AddPersonAsync(AddPersonRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Synchronous, unlike every other member of this interface.
    /// </summary>
    FaceRecognizerFeatures GetRecognizerFeatures();
}
