/*
 * A separate Exception subtype with no extra fields, so catch blocks can tell it apart; its
 * constructors only forward a message and inner exception to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace TelreRex.Analytics.Core
{
    [Serializable]
    public class PersonAlreadyExistException : Exception {
        public PersonAlreadyExistException() { }
        public PersonAlreadyExistException(string message) : base(message) { }
        public PersonAlreadyExistException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Used by runtime serialization to rebuild the exception; the base constructor reads the
        /// stored message and inner exception back.
        /// </summary>
        protected PersonAlreadyExistException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
