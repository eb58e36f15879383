namespace TelreRex.Exporter.ArchiveSource;

/// <summary>
/// A channel's archive range on a server that the platform admits the export to, by the server's
/// INN and the platform's JWT.
/// </summary>
internal sealed record ArchivePlatformConnectionParameters(
    string Host,
    ushort Port,
    int Channel,
    string Inn,
    Uri PlatformUri,
    string PlatformJwt,
    DateTime StartPosition,
    DateTime EndPosition,
    bool WithAudio,
    bool ForceFlush) : IArchiveConnectionParameters;
