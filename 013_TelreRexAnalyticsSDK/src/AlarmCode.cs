/*
 * Holds an alarm code whose values are fixed at construction, since every property is get-only.
 */
using System;

namespace TelreRex.Analytics.SDK
{
	public class AlarmCode
	{
		public string Id { get; }
		public string Name { get; }
		public string CodeValue { get; }
		public string Description { get; }

		public AlarmCode(string id, string name, string codeValue, string description)
		{
			// Name and code value must be non-empty; id and description pass unchecked.
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Value cannot be null or empty.", nameof(name));
			if (string.IsNullOrEmpty(codeValue))
				throw new ArgumentException("Value cannot be null or empty.", nameof(codeValue));
			Id = id;
			Name = name;
			CodeValue = codeValue;
			Description = description;
		}
	}
}
