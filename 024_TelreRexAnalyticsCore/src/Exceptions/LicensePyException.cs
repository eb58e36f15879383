/*
 * Exception that carries only a caller-supplied message.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
    public class LicensePyException : Exception
    {
        public LicensePyException(string message) : base(message) { }
    }
}
