/*
 * Abstract alarm condition on counts of one object class in a channel group, with every setting
 * copied from a request.
 */
using System;

namespace TelreRex.Analytics.Core
{
	public abstract class ClassCountingCondition : AlarmConditionDescription
	{
		public ObjectClassType ClassType { get; init; }

		public int Value { get; init; }

		public TimeSpan ReactionTime { get; init; }

		public ChannelsGroup Group { get; init; }

		public bool IsDeleted { get; init; }

		/// <summary>
		/// The init-only properties are filled from the request here, and an object initializer may
		/// still override them afterwards.
		/// </summary>
		public ClassCountingCondition(Guid id, string name, string? description, ClassCountingConditionRequest request)
			: base(id: id, name: name, description: description)
		{
			ClassType = request.ClassType;
			Value = request.Value;
			ReactionTime = request.ReactionTime;
			Group = request.Group;
			IsDeleted = request.IsDeleted;
		}
	}
}
