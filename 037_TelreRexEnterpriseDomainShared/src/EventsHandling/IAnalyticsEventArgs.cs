using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling
{
    /// <summary>
    /// Marker inteface for all objects, containing 
    /// important informaion which SHOULD be handled 
    /// by one or more services
    /// </summary>
    public interface IAnalyticsEventArgs : IEventArgs;

    /// <summary>
    /// Select all events regarding motion detection
    /// </summary>
    /// <param name="Timestamp">Time at which motion was registered</param>
    /// <param name="Intensity">Motion intensity</param>
    [JsonDerivedType(typeof(MotionDetectedEventArgs), "Motion")]
    public record MotionDetectedEventArgs(DateTime Timestamp, float Intensity) : IAnalyticsEventArgs;

    /// <summary>
    /// Select all events regarding line crossing detection
    /// </summary>
    [JsonDerivedType(typeof(LineEventArgs), "Line")]
    public record LineEventArgs(DateTime Timestamp, int LineId) : IAnalyticsEventArgs;
}
