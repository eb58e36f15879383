/*
 * Analytics event describing objects by count and shape, with color and weight left null when
 * absent.
 */
using System;
using System.Drawing;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(ObjectViolatedEventArgs), "ObjectViolated")]
public record ObjectViolatedEventArgs(DateTime Timestamp, Color? Color, int ObjectCount, Shape Shape, float? ObjectWeight) : IAnalyticsEventArgs;
