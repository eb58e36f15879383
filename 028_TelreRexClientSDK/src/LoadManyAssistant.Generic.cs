/*
 * Awaits a sequence of tasks one at a time, in enumeration order, and collects their results into
 * a list. Null results and any task that throws are left out, so one failing source does not fail
 * the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK
{
    public static class LoadManyAssistant
    {
        public static async Task<IReadOnlyList<T>> LoadAsync<T>(this IEnumerable<Task<T>> tasks, CancellationToken cancellationToken)
        {
            var responses = new List<T>();

            // An empty sequence yields an empty list.
            foreach (var task in tasks)
            {
                try
                {
                    var response = await task.ConfigureAwait(false);

                    if (response != null)
                    {
                        responses.Add(response);
                    }
                }
                catch (Exception)
                {
                }
            }

            return responses;
        }
    }
}
