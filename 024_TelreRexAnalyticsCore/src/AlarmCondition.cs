/*
 * Describes alarm conditions in three layers: a record of Id, name and description, an abstract
 * condition that adds an expression string and a list of channel groups, and a code condition that
 * also lists code groups. Every value is set once in a constructor and exposed read-only, and
 * lists are kept as passed, null included.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Alarm events take this plain record as their condition, so an event need not carry the
    /// expression or the lists.
    /// </summary>
    public class AlarmConditionDescription
    {
        public Guid Id { get; }

        public string Name { get; }

        public string Description { get; }

        public AlarmConditionDescription(Guid id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }
    }

    public abstract class AlarmCondition : AlarmConditionDescription
    {
        public string ExpressionString { get; }

        public IReadOnlyList<ChannelsGroup> Channels { get; }

        protected AlarmCondition(Guid id, string name, string description, string expressionString, IReadOnlyList<ChannelsGroup> channels)
            : base(id, name, description)
        {
            ExpressionString = expressionString;
            Channels = channels;
        }
    }

    public class CodeAlarmCondition : AlarmCondition
    {
        public IReadOnlyList<CodesGroup> Codes { get; }

        public CodeAlarmCondition(Guid id, string name, string description, string expression, IReadOnlyList<CodesGroup> codes, IReadOnlyList<ChannelsGroup> channels)
            : base(id, name, description, expression, channels)
        {
            Codes = codes;
        }
    }
}
