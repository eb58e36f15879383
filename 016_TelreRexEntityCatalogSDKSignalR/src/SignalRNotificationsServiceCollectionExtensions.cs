using Microsoft.Extensions.DependencyInjection;

namespace TelreRex.EntityCatalog.SDK.SignalR;

/// <summary>
/// Registers SignalR notification clients in an existing dependency injection container.
/// </summary>
public static class SignalRNotificationsServiceCollectionExtensions
{
    /// <summary>
    /// Registers one singleton notification client using the versioned EntityCatalog hub convention.
    /// </summary>
    public static IServiceCollection AddSignalRNotifications(
        this IServiceCollection services,
        Uri baseAddress,
        string apiVersion = "v1")
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(baseAddress);

        // Forwards to the explicit-options overload, so this path is validated eagerly as well.
        return services.AddSignalRNotifications(options =>
        {
            options.BaseAddress = baseAddress;
            options.ApiVersion = apiVersion;
        });
    }

    /// <summary>
    /// Registers one singleton notification client with explicit options.
    /// </summary>
    public static IServiceCollection AddSignalRNotifications(
        this IServiceCollection services,
        Action<SignalRNotificationsClientOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configure);

        var options = new SignalRNotificationsClientOptions();
        configure(options);
        // Validation runs once at registration, so a missing base address or blank version fails
        // while the container is built rather than on first resolve.
        options.Validate();

        // The client's first constructor takes this options instance, so registering it as a
        // singleton is what lets the container build the client.
        services.AddSingleton(options);
        services.AddSingleton<ISignalRNotificationsClient, SignalRNotificationsClient>();

        return services;
    }

    /// <summary>
    /// Registers one singleton notification client lazily from the service provider.
    /// </summary>
    public static IServiceCollection AddSignalRNotifications(
        this IServiceCollection services,
        Action<IServiceProvider, SignalRNotificationsClientOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configure);

        // Here validation is deferred until the options are first resolved, so configuration
        // errors surface then rather than at registration.
        services.AddSingleton(sp =>
        {
            var options = new SignalRNotificationsClientOptions();
            configure(sp, options);
            options.Validate();
            return options;
        });
        services.AddSingleton<ISignalRNotificationsClient, SignalRNotificationsClient>();

        return services;
    }
}
