using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// Address of a server, or of a camera or camera pin on it: "type://host:port/cams/3" for camera 3,
/// ".../cams/3/in/1" for its input pin 1. The type and host compare without case, as in a URI; the
/// text form is what show_camera sends and parses back with System.Uri. Settings and exports
/// (DataContract) keep a marker as that text form.
/// </summary>
[DataContract(Namespace = "", Name = "Marker")]
public sealed class Marker : IEquatable<Marker>
{
    private const string Cameras = "cams";
    private const string InPin = "in";
    private const string OutPin = "out";

    private string[] _path;

    [DataMember(Name = "Value")]
    private string? _value;

    private Marker(string? serverType, string? host, int? port, string[] path)
    {
        ServerType = serverType?.ToLowerInvariant();
        OriginalHost = host;
        Host = host?.ToLowerInvariant();
        Port = port;
        _path = path;
    }

    /// <summary>
    /// Addresses nothing: no server, no camera.
    /// </summary>
    public static Marker Empty { get; } = new(null, null, null, []);

    /// <summary>
    /// Root of the address space, above every server.
    /// </summary>
    public static Marker DomainBase { get; } = new("domain", null, null, []);

    /// <summary>
    /// The scheme: "telrerex" and "nvid" for video servers, "nva" and "nvaid" for analytics servers.
    /// </summary>
    public string? ServerType { get; private set; }

    /// <summary>
    /// Lower case, as System.Uri gives it.
    /// </summary>
    public string? Host { get; private set; }

    /// <summary>
    /// The host as it was given, with its case kept.
    /// </summary>
    public string? OriginalHost { get; private set; }

    public int? Port { get; private set; }

    public static Marker ForServer(string serverType, string host, int? port = null)
    {
        if (string.IsNullOrEmpty(serverType))
            throw new ArgumentException("Server type is required.", nameof(serverType));
        if (string.IsNullOrEmpty(host))
            throw new ArgumentException("Host is required.", nameof(host));
        return new Marker(serverType, host, port, []);
    }

    public static Marker ForCamera(Marker server, int cameraIndex)
    {
        if (server is null || server.Host is null)
            throw new ArgumentException("A camera marker needs a server marker.", nameof(server));
        if (cameraIndex < 0)
            throw new ArgumentOutOfRangeException(nameof(cameraIndex));
        return new Marker(server.ServerType, server.OriginalHost, server.Port,
            [Cameras, cameraIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)]);
    }

    /// <summary>
    /// An input (isIn) or output pin of the camera.
    /// </summary>
    public static Marker ForCameraPin(Marker camera, bool isIn, int pinIndex)
    {
        if (camera is null || !camera.TryGetCameraIndex(out _))
            throw new ArgumentException("A pin marker needs a camera marker.", nameof(camera));
        if (pinIndex < 0)
            throw new ArgumentOutOfRangeException(nameof(pinIndex));
        return new Marker(camera.ServerType, camera.OriginalHost, camera.Port,
            [.. camera._path[..2], isIn ? InPin : OutPin, pinIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)]);
    }

    public static bool IsSameServer(Marker? first, Marker? second)
        => first is not null && second is not null && first.CropToServerMarker() == second.CropToServerMarker();

    public bool IsServerMarker() => Host is not null && _path.Length == 0;

    public bool IsVideoServerMarker() => Host is not null && ServerType is "telrerex" or "nvid";

    public bool IsAnalyticsVideoMarker() => TryGetCameraIndex(out _) && ServerType is "nva" or "nvaid";

    public bool TryGetCameraIndex(out int cameraIndex)
    {
        cameraIndex = -1;
        return _path.Length >= 2 && _path[0] == Cameras && TryParseIndex(_path[1], out cameraIndex);
    }

    public bool TryParseCameraPinMarker(out int channelNumber, out bool isIn, out int pinIndex)
    {
        isIn = _path.Length == 4 && _path[2] == InPin;
        pinIndex = -1;
        return TryGetCameraIndex(out channelNumber)
               && _path.Length == 4
               && (isIn || _path[2] == OutPin)
               && TryParseIndex(_path[3], out pinIndex);
    }

    public Marker CropToServerMarker()
        => _path.Length == 0 ? this : new Marker(ServerType, OriginalHost, Port, []);

    /// <summary>
    /// The camera that this marker or its pin belongs to; null when it names no camera.
    /// </summary>
    public Marker? CropToCameraMarker()
        => TryGetCameraIndex(out _) ? new Marker(ServerType, OriginalHost, Port, _path[..2]) : null;

    public override string ToString()
    {
        if (ServerType is null)
            return string.Empty;
        var port = Port is null ? string.Empty : ":" + Port.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        var path = _path.Length == 0 ? string.Empty : "/" + string.Join("/", _path);
        return $"{ServerType}://{Host}{port}{path}";
    }

    public bool Equals(Marker? other)
        => other is not null && ServerType == other.ServerType && Host == other.Host && Port == other.Port
           && _path.AsSpan().SequenceEqual(other._path);

    public override bool Equals(object? obj) => Equals(obj as Marker);

    public override int GetHashCode() => ToString().GetHashCode(StringComparison.Ordinal);

    public static bool operator ==(Marker? left, Marker? right) => left?.Equals(right) ?? right is null;

    public static bool operator !=(Marker? left, Marker? right) => !(left == right);

    [OnSerializing]
    private void OnSerializing(StreamingContext context) => _value = ToString();

    /// <summary>
    /// Reads the text form back: "type://host:port/path", or "" for Empty.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _path = [];
        if (string.IsNullOrEmpty(_value))
            return;
        var schemeEnd = _value.IndexOf("://", StringComparison.Ordinal);
        ServerType = _value[..schemeEnd].ToLowerInvariant();
        var rest = _value[(schemeEnd + 3)..];
        var pathStart = rest.IndexOf('/');
        var authority = pathStart < 0 ? rest : rest[..pathStart];
        var portStart = authority.LastIndexOf(':');
        if (portStart >= 0 && TryParseIndex(authority[(portStart + 1)..], out var port))
        {
            Port = port;
            authority = authority[..portStart];
        }
        OriginalHost = authority.Length == 0 ? null : authority;
        Host = OriginalHost?.ToLowerInvariant();
        if (pathStart >= 0)
            _path = rest[(pathStart + 1)..].Split('/');
    }

    private static bool TryParseIndex(string text, out int index)
        => int.TryParse(text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out index);
}
