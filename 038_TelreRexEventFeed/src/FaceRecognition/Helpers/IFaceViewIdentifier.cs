namespace TelreRex.EventFeed.FaceRecognition.Helpers;

/// <summary>
/// Marks the views of the face feed and its person search.
/// </summary>
public interface IFaceViewIdentifier
{
}
