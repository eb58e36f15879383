/*
 * Chooses the face recognition method name, with an optional default, and the video and photo
 * capture names.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IRecognitionMethodSelector
{
    Task<MethodEngineString> GetRecognitionMethodNameAsync(MethodEngineString? defaultEngineVersion = null);
    Task<FaceCaptures> GetCapturesAsync(bool isLegacyCheck = true);

    /// <summary>
    /// Pairs the capture names returned by GetCapturesAsync.
    /// </summary>
    public record FaceCaptures(string FaceVideoCapture, string FacePhotoCapture);
}
