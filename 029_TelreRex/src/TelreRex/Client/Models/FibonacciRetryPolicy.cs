using System;
using System.Collections.Generic;

namespace TelreRex.Client.Models;

/// <summary>
/// Waits 0, 1, 1, 2, 3, 5, 8, 13, 21 seconds, then 34 seconds forever; the sequence never ends.
/// </summary>
public class FibonacciRetryPolicy : IRetryPolicy
{
	public IEnumerable<TimeSpan> ReconnectDelays
	{
		get
		{
			yield return TimeSpan.FromSeconds(0);
			yield return TimeSpan.FromSeconds(1);
			yield return TimeSpan.FromSeconds(1);
			yield return TimeSpan.FromSeconds(2);
			yield return TimeSpan.FromSeconds(3);
			yield return TimeSpan.FromSeconds(5);
			yield return TimeSpan.FromSeconds(8);
			yield return TimeSpan.FromSeconds(13);
			yield return TimeSpan.FromSeconds(21);
			while (true)
			{
				yield return TimeSpan.FromSeconds(34);
			}
		}
	}
}
