namespace TelreRex.Analytics.Core;

/// <summary>
/// An edit of a person with a new photo, with the face identified in it.
/// </summary>
public class IdentifiedPersonEditRequest : AuthorizedRequest
{
    public IdentifiedPersonEditRequest(EditPersonRequest editRequest) : base(editRequest.User)
    {
        EditRequest = editRequest ?? throw new ArgumentNullException(nameof(editRequest));
    }

    public EditPersonRequest EditRequest { get; }

    public FaceIdentificationProperties Identification { get; set; }

    public Photo OriginalPhoto { get; set; }

    public Photo DisplayPhoto { get; set; }
}
