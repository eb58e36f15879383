/*
 * Registers the connector and the connection checker as singletons, so every consumer in the
 * container shares one instance of each.
 */
using Microsoft.Extensions.DependencyInjection;

namespace TelreRex.Analytics.Sources;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTelreRexSourceConnectionCheck(this IServiceCollection services) =>
        services.AddSingleton<TelreRex.ITelreRexConnector, TelreRex.TelreRexConnector>()
            .AddSingleton<Core.ITelreRexConnectionChecker, TelreRex.TelreRexConnectionChecker>();
}
