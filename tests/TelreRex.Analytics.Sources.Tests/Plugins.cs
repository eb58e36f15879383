using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.Tests;

/// <summary>
/// The sources and processors as the analytics server finds them: its start loads
/// TelreRex.Analytics.Sources by name, and the auto-wiring factory picks the classes by attribute,
/// handing loggers to their constructors.
/// </summary>
internal static class Plugins
{
    /// <param name="services">The services that the server's start registers and a test hands in.</param>
    public static AutoWiringAnalyticsFactory Factory(Func<Type, object> services = null)
    {
        Assembly.Load("TelreRex.Analytics.Sources");
        return new AutoWiringAnalyticsFactory(type => services?.Invoke(type) ?? Resolve(type));
    }

    private static object Resolve(Type type) =>
        type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILogger<>)
            ? Activator.CreateInstance(typeof(NullLogger<>).MakeGenericType(type.GetGenericArguments()))
            : null;

    /// <summary>
    /// Polls the source as the pipeline does until it has the frames or the time is up.
    /// </summary>
    public static List<VideoFrame> Read(IVideoSource source, int count)
    {
        var frames = new List<VideoFrame>();
        var end = DateTime.UtcNow.AddSeconds(20);
        while (frames.Count < count && DateTime.UtcNow < end)
        {
            if (source.QueryFrame() is { } frame)
                frames.Add(frame);
            else
                Thread.Sleep(10);
        }
        return frames;
    }
}
