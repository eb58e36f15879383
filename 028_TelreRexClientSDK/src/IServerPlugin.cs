// ReSharper disable UnusedType.Global
// ReSharper disable UnusedMember.Global

namespace TelreRex.Client.SDK;

/// <summary>
/// Pairs a scheme and a unique scheme with methods that build this scheme's discovery and server
/// factory from an IServiceProvider.
/// </summary>
public interface IServerPlugin {
    string Scheme { get; }

    string UniqueScheme { get; }

    IServerDiscovery CreateDiscovery(IServiceProvider serviceProvider);
    IServerFactory CreateFactory(IServiceProvider serviceProvider);
}
