using System.Text.Json;

namespace TelreRex.Exporter.Core;

/// <summary>
/// The archive range an upload holds, sent with it to the object store; Meta is the caller's own JSON.
/// </summary>
public sealed record UploadSessionParameters(
    string Host,
    ushort Port,
    string Inn,
    int Channel,
    DateTime StartPosition,
    DateTime EndPosition,
    JsonElement? Meta);
