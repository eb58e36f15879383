/*
 * A distinct Exception subtype that callers can catch on its own; it adds no state and hands any
 * message or inner exception straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Analytics.Core
{
    [Serializable]
    public class CarAlreadyInParkingException : Exception {
        public CarAlreadyInParkingException() { }
        public CarAlreadyInParkingException(string message) : base(message) { }
        public CarAlreadyInParkingException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Deserialization constructor: it restores the base Exception fields from
        /// SerializationInfo when the object is rebuilt.
        /// </summary>
        protected CarAlreadyInParkingException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
