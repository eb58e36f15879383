using System;
using System.Collections.Generic;

namespace TelreRex.Client.Models;

public interface IRetryPolicy
{
	/// <summary>
	/// Delays before each connect attempt; may be infinite, so readers take lazily.
	/// </summary>
	IEnumerable<TimeSpan> ReconnectDelays { get; }
}
