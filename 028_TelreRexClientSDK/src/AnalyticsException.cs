/*
 * Base exception type for SDK analytics failures, with a timeout subtype.
 */
using System;

namespace TelreRex.Client.SDK
{
    [Serializable]
    public class AnalyticsException : Exception
    {
        public AnalyticsException()
        {
        }

        public AnalyticsException(string message) : base(message)
        {
        }

        public AnalyticsException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Offers only the message-plus-inner constructor, so callers must always pass an underlying
    /// cause argument.
    /// </summary>
    public class ServerHttpTimeOutException : AnalyticsException
    {
        public ServerHttpTimeOutException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
