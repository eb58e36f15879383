using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.Model.Data;
using TelreRex;

namespace ConfigGUI.Model.Video;

/// <summary>
/// The one connection to a video server that a channel editor holds: the source editors connect
/// it and list its channels, and the realtime controller takes its channel's subscription from it
/// and restarts on each Connected.
/// </summary>
public sealed class ServerConnectManager : IDisposable
{
    private (string Host, ushort Port, string Login, string Password)? _connection;

    /// <summary>
    /// The editor that owns the connection and the analytics server's API version; the connection
    /// lives as long as that editor.
    /// </summary>
    public ServerConnectManager(object owner, string apiVersion)
    {
    }

    public event EventHandler Connected;

    public TelreRexServer Server { get; private set; }

    public bool ServerConnected => Server?.IsConnected == true;

    public ObservableCollection<Channel> ServerChannels { get; private set; } = new();

    public ObservableCollection<Channel> ServerChannelsWithPin { get; private set; } = new();

    /// <summary>
    /// Closes any previous connection, connects to the server and lists its channels. A failed
    /// connect leaves ServerConnected false and the channel lists empty.
    /// </summary>
    public async Task Connect(string host, ushort port, string login, string password)
    {
        Close();
        _connection = (host, port, login, password);
        var server = new DirectConnectedServer(host, port, new NetworkCredential(login, password));
        Server = server;
        try
        {
            await server.ConnectAsync(CancellationToken.None);
        }
        catch (Exception)
        {
            return;
        }

        var channels = server.Channels.Select(ch => new Channel
        {
            Name = string.IsNullOrWhiteSpace(ch.Name) ? $"Камера {ch.ChannelID + 1}" : ch.Name,
            CameraIndex = ch.ChannelID,
            MediaType = ch.MediaType,
            HasSecondStream = ch.HasSubstream,
            InPins = new ObservableCollection<Pin>(ch.Gpio.InPins.Select((x, i) => new Pin(i, x.Caption ?? $"Вход {i + 1}", ReactionOnPinStateSettings.ChannelPinType.In))),
            OutPins = new ObservableCollection<Pin>(ch.Gpio.OutPins.Select((x, i) => new Pin(i, x.Caption ?? $"Выход {i + 1}", ReactionOnPinStateSettings.ChannelPinType.Out)))
        }).ToList();
        ServerChannels = new ObservableCollection<Channel>(channels);
        ServerChannelsWithPin = new ObservableCollection<Channel>(channels.Where(ch => ch.InPins.Count + ch.OutPins.Count > 0));
        Connected?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Connects again with the last host and credentials, if there were any.</summary>
    public Task Reconnect() => _connection is { } c ? Connect(c.Host, c.Port, c.Login, c.Password) : Task.CompletedTask;

    /// <summary>A subscription to the realtime video of the server's channel, or null when it has none.</summary>
    public RealtimeVideoSubscription GetSubscription(int channelId)
    {
        var channel = Server?.Channels.FirstOrDefault(ch => ch.ChannelID == channelId);
        return channel == null ? null : new RealtimeVideoSubscription(channel);
    }

    public void Close()
    {
        Server?.Close();
        Server = null;
        ServerChannels = new ObservableCollection<Channel>();
        ServerChannelsWithPin = new ObservableCollection<Channel>();
    }

    public void Dispose() => Close();
}
