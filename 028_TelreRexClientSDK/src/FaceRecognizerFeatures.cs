namespace TelreRex.Client.SDK;

/// <summary>
/// What a face recognition can do: search by the extended criteria, and change a face's attributes.
/// </summary>
public class FaceRecognizerFeatures(bool extendedFaceSearchSupported, bool faceAttributesModificationSupported)
{
	public bool ExtendedFaceSearchSupported { get; } = extendedFaceSearchSupported;

	public bool FaceAttributesModificationSupported { get; } = faceAttributesModificationSupported;
}
