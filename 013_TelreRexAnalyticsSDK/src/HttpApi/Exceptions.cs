/*
 * Defines an exception hierarchy under one abstract base, so a caller can catch every HTTP API
 * failure with a single catch clause or handle one kind on its own. Each subclass only forwards an
 * optional message to its base. HttpSendErrorException also carries an HTTP status code.
 */
using System;
using System.Net;

namespace TelreRex.Analytics.SDK.HttpApi
{
    /// <summary>
    /// Abstract, so code can only throw one of the concrete subclasses, while a catch can still
    /// name this type.
    /// </summary>
    public abstract class HttpApiException: Exception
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

    public sealed class HttpTimeoutException : HttpApiException
    {
        public HttpTimeoutException()
        {
        }

        public HttpTimeoutException(string message) : base(message)
        {
        }
    }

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
        /// Set only in a constructor, so it cannot change after the exception is created.
        /// </summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Without a message, Exception supplies its default text; the status code is still kept.
        /// </summary>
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
    /// Not sealed, unlike its siblings, so it can be subclassed.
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
}
