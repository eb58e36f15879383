/*
 * Alarm condition on license plates that adds a required list of car groups to AlarmCondition.
 */
using System;
using System.Collections.Generic;

#nullable enable

namespace TelreRex.Analytics.SDK
{
    public class LicensePlateCondition : AlarmCondition
    {
        public IReadOnlyList<CarGroup> Groups { get; }

        public LicensePlateCondition (String id, String name, String description, String expressionString, IReadOnlyList<CarGroup> groups, IReadOnlyList<ChannelsGroup> channels)
            : base (id, name, description, expressionString, channels)
        {
            // Runs after the base constructor, so the base receives its arguments before groups is
            // checked; a null list throws ArgumentNullException.
            ArgumentNullException.ThrowIfNull (groups);
            Groups = groups;
        }

        /// <summary>
        /// Passes Guid.Empty's string form as the id and forwards the other arguments unchanged.
        /// </summary>
        public static LicensePlateCondition Create (String name, String description, String expression, IReadOnlyList<CarGroup> groups, IReadOnlyList<ChannelsGroup> channels)
            => new LicensePlateCondition (Guid.Empty.ToString (), name, description, expression, groups, channels);
    }
}
