/*
 * Immutable records for parsed detection data: GeneralData holds time, event type and region,
 * DescriptionData holds the per-event details, and AggregatedEventDTO pairs the two.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace TelreRex.Analytics.Core.Services;

public record DescriptionData(int Count, ObjectClassType ClassType, string Number, string SnapshotPath);

public record GeneralData(DateTime Timestamp, Type EventType, RectangleF BoundingBox);

public record AggregatedEventDTO(GeneralData GeneralData, DescriptionData DescriptionData);

public record DominationEventDTO(DateTime Timestamp, Type EventType, string Description, object ExtraData);
