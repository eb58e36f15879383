/*
 * Exception that carries only a caller-supplied message.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
    public class PersonAlreadyExistException : Exception
    {
        public PersonAlreadyExistException(string message) : base(message) { }
    }
}
