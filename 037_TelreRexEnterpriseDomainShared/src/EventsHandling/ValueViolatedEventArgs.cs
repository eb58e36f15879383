/*
 * Analytics event holding a timestamp and a single floating-point value.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(ValueViolatedEventArgs), "ValueViolated")]
public record ValueViolatedEventArgs(DateTime Timestamp, float Value): IAnalyticsEventArgs;
