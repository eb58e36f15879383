/*
 * Exception for a person who already exists, with constructors taking nothing, a message, or a
 * message and inner exception.
 */
namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// 已存在人员异常
/// </summary>
public class PersonAlreadyExistException : Exception
{
    public PersonAlreadyExistException()
    {
    }

    public PersonAlreadyExistException(string message) : base(message)
    {
    }

    public PersonAlreadyExistException(string message, Exception inner) : base(message, inner)
    {
    }
}
