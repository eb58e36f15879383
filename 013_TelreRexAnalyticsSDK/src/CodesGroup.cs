/*
 * Holds a code group's id, name and description, fixed at construction; only the name is checked
 * for null or empty.
 */
using System;

namespace TelreRex.Analytics.SDK
{
	public class CodesGroup
	{
		public string Id { get; }
		public string Name { get; }
		public string Description { get; }

		public CodesGroup(string id, string name, string description)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Value cannot be null or empty.", nameof(name));
			Id = id;
			Name = name;
			Description = description;
		}
	}
}
