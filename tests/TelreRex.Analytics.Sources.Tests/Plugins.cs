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
    public static AutoWiringAnalyticsFactory Factory()
    {
        Assembly.Load("TelreRex.Analytics.Sources");
        return new AutoWiringAnalyticsFactory(Resolve);
    }

    private static object Resolve(Type type) =>
        type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILogger<>)
            ? Activator.CreateInstance(typeof(NullLogger<>).MakeGenericType(type.GetGenericArguments()))
            : null;
}
