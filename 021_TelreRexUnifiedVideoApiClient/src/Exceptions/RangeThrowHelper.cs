/*
 * Rejects an int or DateTime range whose start is not strictly before its end by throwing
 * ArgumentException; equal values also throw.
 */
using System;

namespace TelreRex.UnifiedVideoApiClient.Exceptions;

public static class RangeThrowHelper
{
    public static void Throw(int start, int end)
    {
        Throw(start, end, (s, e) => s >= e);
    }

    public static void Throw(DateTime start, DateTime end)
    {
        Throw(start, end, (s, e) => s >= e);
    }

    private static void Throw<TValue>(TValue start,
        TValue end,
        Func<TValue, TValue, bool> condition)
        where TValue : struct
    {
        if (condition(start, end))
        {
            throw new ArgumentException("Parameter 'start' greater then end!");
        }
    }
}
