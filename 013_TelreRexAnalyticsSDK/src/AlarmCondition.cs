/*
 * Extends the condition description with an expression and channel groups; the base constructor
 * runs first, so an empty name throws before the expression is checked.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
	public abstract class AlarmCondition : AlarmConditionDescription
	{
		public string ExpressionString { get; }
		public IReadOnlyList<ChannelsGroup> Channels { get; }

		protected AlarmCondition(string id, string? name, string? description, string expressionString, IReadOnlyList<ChannelsGroup> channels)
			: base(id, name, description)
		{
			if (string.IsNullOrEmpty(expressionString))
				throw new ArgumentException("Value cannot be null or empty.", nameof(expressionString));
			ExpressionString = expressionString;
			// A null list throws; an empty list is accepted.
			Channels = channels ?? throw new ArgumentNullException(nameof(channels));
		}
	}
}
