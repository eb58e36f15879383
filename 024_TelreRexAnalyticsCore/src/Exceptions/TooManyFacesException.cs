/*
 * Exception that carries only a caller-supplied message.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
    public class TooManyFacesException : Exception
    {
        public TooManyFacesException(string message) : base(message) { }
    }
}
