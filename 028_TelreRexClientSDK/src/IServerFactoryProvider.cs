namespace TelreRex.Client.SDK;

/// <summary>
/// Собирает фабрики - будь то из плагинов, сompose или других источников
/// </summary>
public interface IServerFactoryProvider {
    /// <summary>
    /// Descriptions of every known factory, whatever their source.
    /// </summary>
    IReadOnlyList<ServerFactoryDescription> Factories { get; }

    /// <summary>
    /// Сконнектиться к серверу
    /// </summary>
    Task<IServer>? TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken);
}
