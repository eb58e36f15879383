/*
 * Serializable exception for an image holding several faces, with constructors taking nothing, a
 * message, or message plus inner exception.
 */
namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// 图片中存在多个人脸.
/// </summary>
[Serializable]
public class TooManyFacesException : Exception
{
    public TooManyFacesException() { }
    public TooManyFacesException(string message) : base(message) { }
    public TooManyFacesException(string message, Exception inner) : base(message, inner) { }
}
