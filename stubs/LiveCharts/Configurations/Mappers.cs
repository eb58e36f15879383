// Stand-in for LiveCharts (not served here): where mappers are made.
namespace LiveCharts.Configurations;

public static class Mappers
{
    /// <summary>
    /// A mapper for an X/Y chart; by default X is the index and Y is 0.
    /// </summary>
    public static CartesianMapper<T> Xy<T>() => new();
}
