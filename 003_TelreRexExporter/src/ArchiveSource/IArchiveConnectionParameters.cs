namespace TelreRex.Exporter.ArchiveSource;

/// <summary>
/// What every archive connection is asked for, however it reaches the server.
/// </summary>
internal interface IArchiveConnectionParameters
{
    bool WithAudio { get; }
}
