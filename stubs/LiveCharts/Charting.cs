// Stand-in for LiveCharts (not served here): the mappers that place values of a type on a chart.
using System;
using System.Collections.Concurrent;
using LiveCharts.Configurations;

namespace LiveCharts;

public static class Charting
{
    private static readonly ConcurrentDictionary<Type, object> Mappers = new();

    /// <summary>
    /// Registers the mapper for every series whose values are of type <typeparamref name="T"/>;
    /// a later registration replaces it.
    /// </summary>
    public static void For<T>(CartesianMapper<T> mapper) => Mappers[typeof(T)] = mapper;

    internal static CartesianMapper<T> GetMapper<T>()
        => Mappers.TryGetValue(typeof(T), out var mapper) ? (CartesianMapper<T>)mapper : null;
}
