using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Delays follow the Fibonacci series, 0, 1, 1, 2, 3, 5, 8, 13, 21 seconds, then stay at 34
    /// seconds indefinitely.
    /// </summary>
    internal class FibonacciRetryPolicy : IRetryPolicy
    {
        public IEnumerable<TimeSpan> ReconnectDelays
        {
            get
            {
                // The first retry happens with no delay.
                yield return TimeSpan.FromSeconds(0);
                yield return TimeSpan.FromSeconds(1);
                yield return TimeSpan.FromSeconds(1);
                yield return TimeSpan.FromSeconds(2);
                yield return TimeSpan.FromSeconds(3);
                yield return TimeSpan.FromSeconds(5);
                yield return TimeSpan.FromSeconds(8);
                yield return TimeSpan.FromSeconds(13);
                yield return TimeSpan.FromSeconds(21);
                // The sequence never ends, so a consumer must take only as many items as it needs.
                while (true)
                {
                    yield return TimeSpan.FromSeconds(34);
                }
            }
        }
    }
}
