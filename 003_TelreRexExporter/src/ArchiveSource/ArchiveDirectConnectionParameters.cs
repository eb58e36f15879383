namespace TelreRex.Exporter.ArchiveSource;

/// <summary>
/// A channel's archive range on a server reached directly, with the user's own login.
/// </summary>
internal sealed record ArchiveDirectConnectionParameters(
    string Host,
    ushort Port,
    int Channel,
    string User,
    string Password,
    DateTime StartPosition,
    DateTime EndPosition,
    bool WithAudio,
    bool ForceFlush) : IArchiveConnectionParameters;
