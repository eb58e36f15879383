/*
 * Builds a dataflow block that forwards every item to each of several targets in turn, awaiting
 * each send so that no item is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks.Dataflow;

namespace TelreRex.Analytics.Core;

public static class Dataflow
{
    public static ITargetBlock<T> CreateGuaranteedBroadcastBlock<T>(IEnumerable<ITargetBlock<T>> targets, Func<T, T>? cloningFunction = null)
    {
        var targetsList = targets.ToArray();

        // Capacity 1 holds back further input until the current item has reached every target.
        var block = new ActionBlock<T>(cloningFunction != null ? async item =>
        {
            foreach (var target in targetsList)
            {
                // Each target gets its own clone.
                var clone = cloningFunction(item);
                await target.SendAsync(clone).ConfigureAwait(false);
            }
        } : async item =>
        {
            foreach (var target in targetsList)
            {
                await target.SendAsync(item).ConfigureAwait(false);
            }
        }, new ExecutionDataflowBlockOptions { BoundedCapacity = 1 });

        return block;
    }
}
