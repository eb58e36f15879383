/*
 * Groups HTTP-call failures under an abstract HttpApiException base, so callers can catch them all
 * at once or by kind: missing auth, timeout, connection failure, error status, or unknown. Only
 * HttpSendErrorException carries data beyond the message, an HttpStatusCode, which is why
 * System.Net is imported.
 */
using System.Net;

namespace TelreRex.Analytics.SDK.Http;

public abstract class HttpApiException : Exception
{
    public HttpApiException()
    {
    }

    public HttpApiException(string message) : base(message)
    {
    }
}

public sealed class NotAuthException : HttpApiException
{
    public NotAuthException()
    {
    }

    public NotAuthException(string message) : base(message)
    {
    }
}

/// <summary>
/// 表示 Http 方法调用超时异常
/// </summary>
public sealed class HttpTimeoutException : HttpApiException
{
    public HttpTimeoutException()
    {
    }

    public HttpTimeoutException(string message) : base(message)
    {
    }
}

/// <summary>
/// 当发送 Http 请求遇到连接不通等异常情况时抛出的异常类
/// </summary>
public sealed class ConnectFailureException : HttpApiException
{
    public ConnectFailureException()
    {
    }

    public ConnectFailureException(string message) : base(message)
    {
    }
}


public sealed class HttpSendErrorException : HttpApiException
{
    /// <summary>
    /// Set only in the constructors, so it always holds the status passed in; the first constructor
    /// leaves Message at the framework default.
    /// </summary>
    public HttpStatusCode StatusCode { get; }

    public HttpSendErrorException(HttpStatusCode statusCode)
    {
        StatusCode = statusCode;
    }

    public HttpSendErrorException(string message, HttpStatusCode statusCode) : base(message)
    {
        StatusCode = statusCode;
    }
}

/// <summary>
/// Unlike its four siblings it is not sealed, so other types may derive from it.
/// </summary>
public class UnknownHttpApiException : HttpApiException
{
    public UnknownHttpApiException()
    {
    }

    public UnknownHttpApiException(string message) : base(message)
    {
    }
}
