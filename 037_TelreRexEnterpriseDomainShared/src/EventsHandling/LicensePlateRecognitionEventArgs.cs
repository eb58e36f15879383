/*
 * Analytics event for one plate reading with confidence, direction, country, car and group
 * identifiers.
 */
using System;
using System.Text.Json.Serialization;
using TelreRex.Licenses;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
/// Record equality compares GroupsIds by array reference, not by contents.
/// </summary>
[JsonDerivedType(typeof(LicensePlateRecognitionEventArgs), "LicensePlate")]
public record LicensePlateRecognitionEventArgs(DateTime Timestamp,
    string Number,
    int Confidence,
    MovingDirection Direction,
    string Country,
    Guid CarId,
    Guid[] GroupsIds) : IAnalyticsEventArgs;
