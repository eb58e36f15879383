/*
 * Exception without a message of its own that carries three settable lists of condition strings,
 * each starting empty.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Exceptions
{
	public class FailedDeleteChannelGroupException : Exception
	{
		public IReadOnlyList<string> AutoConditions { get; set; } = new List<string>();

		public IReadOnlyList<string> ClassCountingConditions { get; set; } = new List<string>();

		public IReadOnlyList<string> QrConditions { get; set; } = new List<string>();
	}
}
