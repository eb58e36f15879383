/*
 * Exception for invalid photo data, with constructors taking nothing, a message, or a message and
 * inner exception.
 */
namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// 无效的图片数据异常类
/// </summary>
public class InvalidPhotoDataException : Exception
{
    public InvalidPhotoDataException()
    {
    }

    public InvalidPhotoDataException(string message) : base(message)
    {
    }

    public InvalidPhotoDataException(string message, Exception inner) : base(message, inner)
    {
    }
}
