/*
 * Immutable record pairing one gesture with person groups, channel groups, a reaction time and a
 * deletion flag.
 */
using System;
using System.Collections.Generic;
namespace TelreRex.Analytics.Core;

public record GestureConditionRequest(PersonGesture Gesture, IReadOnlyList<PersonGroup> PersonGroups, IReadOnlyList<ChannelsGroup> ChannelGroups, TimeSpan ReactionTime, bool IsDeleted);
