/*
 * Pairs a face class's properties with a match percentage; the constructor rejects null properties
 * but stores any match value as given.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public class FaceRecognitionResult
    {
        public FaceClassProperties ClassProperties { get; }

        public Percentage Match { get; }

        public FaceRecognitionResult(FaceClassProperties classProperties, Percentage match)
        {
            ClassProperties = classProperties ?? throw new ArgumentNullException(nameof(classProperties));
            Match = match;
        }
    }
}
