namespace TelreRex.Client.SDK;

/// <summary>
/// A kind of server the user may add: its marker schemes, the text of its "add" command and the
/// address a new one starts with.
/// </summary>
public sealed class ServerFactoryDescription(string serverType, string uniqueServerType, string description, string defaultHost, ushort defaultPort)
{
    public ServerFactoryDescription(IServerFactory factory)
        : this(factory.Scheme, factory.UniqueScheme, factory.AddServerDescription, factory.DefaultHost, factory.DefaultPort)
    {
    }

    public string ServerType { get; } = serverType;

    public string UniqueServerType { get; } = uniqueServerType;

    public string Description { get; } = description;

    public string DefaultHost { get; } = defaultHost;

    public ushort DefaultPort { get; } = defaultPort;
}
