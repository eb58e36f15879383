/*
 * Analytics event recording a text result with two separate flags, recognized and not found, which
 * the record does not tie together.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(CodeRecognizedEventArgs), "Code")]
public record CodeRecognizedEventArgs(DateTime Timestamp, string Text, bool IsRecognized, bool IsNotFound) : IAnalyticsEventArgs;
