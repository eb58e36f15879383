/*
 * Alarm condition for a person gesture, built from a GestureConditionRequest whose gesture, person
 * groups, channel groups, reaction time and deleted flag are copied into init-only properties.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class GestureCondition : AlarmConditionDescription
    {
        /// <summary>
        /// A null request throws NullReferenceException on the first property read. Id, name and
        /// description go to the base, and an object initializer can still override any copied
        /// property.
        /// </summary>
        public GestureCondition(Guid id, string name, string description, GestureConditionRequest request) :
            base(id, name, description)
        {
            Gesture = request.Gesture;
            PersonGroups = request.PersonGroups;
            ChannelGroups = request.ChannelGroups;
            ReactionTime = request.ReactionTime;
            IsDeleted = request.IsDeleted;
        }

        public PersonGesture Gesture { get; init; }
        public IReadOnlyList<PersonGroup> PersonGroups { get; init; }

        public IReadOnlyList<ChannelsGroup> ChannelGroups { get; init; }


        public TimeSpan ReactionTime { get; init; }
        public bool IsDeleted { get; init; }
    }
}
