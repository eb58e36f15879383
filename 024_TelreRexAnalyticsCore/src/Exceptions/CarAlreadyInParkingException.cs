/*
 * Exception that carries only a caller-supplied message.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
    public class CarAlreadyInParkingException : Exception
    {
	    public CarAlreadyInParkingException(string message) : base(message){}
    }
}
