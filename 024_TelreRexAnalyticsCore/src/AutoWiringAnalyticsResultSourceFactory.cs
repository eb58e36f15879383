/*
 * Discovers analytics result source types by URI scheme and builds them on request.
 * GetTypesFromAssembly pairs every scheme named in a UriAnalyticsResultSource attribute with the
 * class that carries it, and the base AutoWiringFactory supplies IsKnown and CreateInstance, keyed
 * by those schemes. Callers test a channel with IsAnalyticsResultSource, then pass its source
 * section to CreateAnalyticsResultSource, which parses the URI and creates the instance registered
 * for its scheme.
 */
using System.Collections.Concurrent;
using System.Reflection;
using TelreRex.Analytics.Core.Configuration;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace TelreRex.Analytics.Core;


/// <summary>
/// AllowMultiple lets one class register several schemes. Inherited = false means a subclass is not
/// registered unless it carries its own attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class UriAnalyticsResultSourceAttribute : Attribute
{
    public string SupportedUriScheme { get; }
    
    public UriAnalyticsResultSourceAttribute(string supportedUriScheme)
        => SupportedUriScheme = supportedUriScheme ?? throw new ArgumentNullException(nameof(supportedUriScheme));
}

public class AutoWiringAnalyticsResultSourceFactory : AutoWiringFactory, IAnalyticsResultSourceFactory
{
    protected override string[] NecessaryAssembliesNames { get; } =
    [
        "TelreRex.Analytics.ExternalEventSource"
    ];

    public AutoWiringAnalyticsResultSourceFactory(Func<Type, object> resolve)
        : base(resolve)
    {
    }

    protected override IEnumerable<KeyValuePair<string, Type>> GetTypesFromAssembly(Assembly assembly)
    {
        // Only types assignable to IAnalyticsResultSource are kept. A type with two attributes
        // yields two pairs that point to the same type.
        return assembly.GetTypes()
            .Where(type => typeof(IAnalyticsResultSource).IsAssignableFrom(type))
            .SelectMany(
                type => type.GetCustomAttributes<UriAnalyticsResultSourceAttribute>(),
                (type, attribute) => new KeyValuePair<string, Type>(attribute.SupportedUriScheme, type));
    }

    public bool IsAnalyticsResultSource(Channel channel)
    {
        var sourceSection = channel.Source;
        // A missing ExternalSourceSettings counts as None, so such a channel returns false even
        // when its URI scheme is known.
        var sourceType = channel.ExternalSourceSettings?.SourceType ?? EventSourceType.None;
        return Uri.TryCreate(sourceSection.Uri, UriKind.Absolute, out var uri)
               && IsKnown(uri.Scheme)
               && sourceType != EventSourceType.None;
    }

    public IAnalyticsResultSource CreateAnalyticsResultSource(SourceSection sourceConfiguration)
    {
        // A relative or unparsable URI throws here, before any scheme lookup.
        if (!Uri.TryCreate(sourceConfiguration.Uri, UriKind.Absolute, out var uri))
            throw new Exception("Invalid analytics result source URI: " + sourceConfiguration.Uri);


        var scheme = uri.Scheme;
        if (!IsKnown(scheme))
        {
            throw new Exception("Unknown analytics result source URI scheme: " + scheme + "!");
        }

        return (IAnalyticsResultSource)CreateInstance(scheme);
    }
}
