/*
 * Picks a recognition method name, optionally starting from a given default engine version, and
 * returns the face video and photo capture names together as one record.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public interface IRecognitionMethodSelector
{
    Task<MethodEngineString> GetRecognitionMethodNameAsync([CanBeNull] MethodEngineString? defaultEngineVersion = null);
    Task<FaceCaptures> GetCapturesAsync(bool isLegacyCheck = true);
    
    public record FaceCaptures(string FaceVideoCapture, string FacePhotoCapture);
}
