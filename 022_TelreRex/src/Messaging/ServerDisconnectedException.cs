/*
 * Exception whose parameterless constructor supplies a default server-disconnected message. The
 * other constructors pass a message and an inner exception to Exception, and the protected one
 * supports deserialization for the [Serializable] type.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Messaging
{
    [Serializable]
    public class ServerDisconnectedException : Exception
    {
        public ServerDisconnectedException()
            : this("Server was disconnected!")
        {

        }

        public ServerDisconnectedException(string message)
            : base(message)
        {
        }

        public ServerDisconnectedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ServerDisconnectedException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
