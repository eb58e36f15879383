namespace TelreRex.Client.SDK;

/// <summary>
/// What a channel subscription needs to connect: the factory of its connection reports.
/// </summary>
public sealed class ChannelConnectionInfo(IConnectionReportFactory connectionReportFactory)
{
    public IConnectionReportFactory ConnectionReportFactory { get; } =
        connectionReportFactory ?? throw new ArgumentNullException(nameof(connectionReportFactory));
}

/// <summary>
/// What an archive subscription needs to connect: the factory of its connection reports.
/// </summary>
public sealed class ArchiveConnectionInfo(IConnectionReportFactory connectionReportFactory)
{
    public IConnectionReportFactory ConnectionReportFactory { get; } =
        connectionReportFactory ?? throw new ArgumentNullException(nameof(connectionReportFactory));
}
