namespace ConfigGUI.Model.Video;

/// <summary>
/// A video server that discovery found on the network, as the source editors list it.
/// </summary>
public sealed class FoundServer
{
    public string Inn { get; init; }

    public string Host { get; init; }

    public ushort Port { get; init; }

    public string Title { get; init; }

    public override string ToString() => $"{Host}:{Port}";
}
