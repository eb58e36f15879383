namespace TelreRex.Client.SDK;

// What the face recognition found on a face: who it is, an estimate of the person and the face's
// attributes.

/// <summary>
/// The registered person (PersonID) that the face matched with Match percent, when a match was
/// Attempted.
/// </summary>
public class FaceRecognitionData(string personID, int match, bool attempted)
{
	public string PersonID { get; } = personID;

	public int Match { get; } = match;

	public bool Attempted { get; } = attempted;
}

public class FaceEstimationData
{
	public float Age { get; set; }

	public Gender Gender { get; set; }

	public Emotion Emotion { get; set; }
}

/// <summary>
/// IsInMask is null when the server could not tell.
/// </summary>
public class FaceAttributesData(bool? isInMask)
{
	public bool? IsInMask { get; } = isInMask;
}
