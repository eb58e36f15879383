/*
 * Analytics event pairing a timestamp with the ReactionKind value of a gesture reaction.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(GestureReactionEventArgs), "Gesture")]
public record GestureReactionEventArgs(DateTime Timestamp, ReactionKind Reaction) : IAnalyticsEventArgs;
