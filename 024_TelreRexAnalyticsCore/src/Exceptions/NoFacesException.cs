/*
 * Exception that carries only a caller-supplied message.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
    public class NoFacesException : Exception
    {
        public NoFacesException(string message) : base(message) { }
    }
}
