/*
 * Serializable exception for a car already in parking, with constructors taking nothing, a
 * message, or a message and inner exception.
 */
namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// Car Already In Parking
/// </summary>
[Serializable]
public class CarAlreadyInParkingException : Exception
{
    public CarAlreadyInParkingException() { }
    public CarAlreadyInParkingException(string message) : base(message) { }
    public CarAlreadyInParkingException(string message, Exception inner) : base(message, inner) { }
}
