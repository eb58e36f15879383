/*
 * Holds a face class's properties together with a match percentage, both fixed at construction and
 * exposed read-only.
 */
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Services;

public class FaceRecognitionResult
{
    public FaceRecognitionResult(
        FaceClassProperties classProperties, Percentage match)
    {
        // Null properties throw here, so ClassProperties is never null on any constructed result.
        ClassProperties = classProperties ?? throw new ArgumentNullException(nameof(classProperties));
        Match = match;
    }

    public FaceClassProperties ClassProperties { get; }

    public Percentage Match { get; }
}
