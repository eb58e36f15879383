using System.Drawing;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Play.Video;
using TelreRex.ServerPlugins.Tests;
using VideoServer;
using Xunit;

namespace TelreRex.IntegrationV1.Tests;

public sealed class DominationServerTests : IDisposable
{
    private readonly VideoServerStandIn _standIn = new(Path.Combine(AppContext.BaseDirectory, "server.txt"));

    public DominationServerTests() => _standIn.Start();

    public void Dispose() => _standIn.Dispose();

    private static CancellationToken Timeout => new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

    private async Task<IServer> ConnectAsync()
    {
        IServerFactory factory = new DominationServerPlugin().CreateFactory(new Services());
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, "127.0.0.1", _standIn.Port), new ServerReporter(), Timeout);
        var report = await server!.ConnectAsync(new ServerConnectionInfo("root", "root", ConnectionReportFactory.Instance), Timeout);
        Assert.Equal(ConnectionReportFactory.Instance.CreateSuccess().GetType(), report.GetType());
        return server;
    }

    [Fact]
    public async Task The_plugin_connects_with_a_classic_login_and_loads_the_channels()
    {
        var server = await ConnectAsync();

        Assert.Equal(ServerState.Connected, server.ServerState);
        Assert.Equal(new[] { "Entrance", "Yard" }, server.Channels.Select(c => c.Name));
        server.Disconnect();
    }

    [Fact]
    public async Task A_channel_icon_set_in_a_cell_is_stored_on_the_server_and_comes_back_as_a_change()
    {
        var server = await ConnectAsync();
        using var manager = server.Channels[1].CreateChannelAppearanceManager(_ => { });
        var changed = new TaskCompletionSource<ChannelAppearance>();
        manager.AppearanceChanged += (_, appearance) => changed.TrySetResult(appearance);

        manager.SetAppearance(new ChannelAppearance(Color.FromArgb(255, 10, 20, 30), 3));

        var stored = await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((Color.FromArgb(255, 10, 20, 30).ToArgb(), 3), (stored.Color.ToArgb(), ChannelIconFactory.GetIndex(stored.Icon)));
        server.Disconnect();
    }

    [Fact]
    public async Task The_ptz_session_of_an_ip_ptz_camera_offers_pan_tilt_and_zoom()
    {
        _standIn.Data.Set("video.input.[1].ptz.ipptz", "2");
        var server = await ConnectAsync();

        using var ptz = server.Channels[1].StartPtzSession(_ => { });

        Assert.Equal((true, true, true), (((IPtzPanTilt)ptz).IsHorizontalPanSupported, ((IPtzPanTilt)ptz).IsVerticalPanSupported, ((IPtzZoom)ptz).IsZoomSupported));
        server.Disconnect();
    }

    [Fact]
    public async Task A_channel_records_source_shared_by_two_cells_keeps_its_days_until_both_close()
    {
        var server = await ConnectAsync();
        using var archive = server.Archive.CreateSubscription(new NoBackups(), null!, false);
        await archive.ConnectAsync(new ArchiveConnectionInfo(ConnectionReportFactory.Instance), Timeout);
        var marker = server.Channels[0].Marker;
        var first = archive.GetRecordsSourceFor(marker, new ErrorsContainer());
        var second = archive.GetRecordsSourceFor(marker, new ErrorsContainer());
        var daysChanged = new TaskCompletionSource();
        second.Days.CollectionChanged += (_, _) => daysChanged.TrySetResult();

        first.Dispose();
        await second.GetRecordsSnapshotAsync(TimeRange.AllDay(new DateTime(2025, 3, 4)), Timeout);

        await daysChanged.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains(new DateTime(2025, 3, 4), second.Days);
        second.Dispose();
        Assert.NotSame(second, archive.GetRecordsSourceFor(marker, new ErrorsContainer()));
        server.Disconnect();
    }

    [Fact]
    public async Task A_channel_whose_previews_are_taken_leaves_the_next_frame_time_to_the_other_channel()
    {
        var seek = new DateTime(2025, 3, 6, 9, 0, 0);
        _standIn.Data.Records.Add((0, seek, seek.AddSeconds(3)));
        _standIn.Data.Records.Add((1, seek, seek.AddSeconds(3)));
        var server = await ConnectAsync();
        using var archive = (DominationArchiveInteraction)server.Archive.CreateSubscription(new NoBackups(), null!, false);
        await archive.ConnectAsync(new ArchiveConnectionInfo(ConnectionReportFactory.Instance), Timeout);
        await archive.SetEnabledChannelsListAsync([0, 1], Timeout);
        archive.ReceivePreviews = true;
        archive.Pause();

        await archive.SetPositionAsync(seek, Timeout);
        while (archive.TryPeekFrame(1)?.MessageType == ChannelMessageType.Preview)
            await archive.TryTakeFrameAsync(1, Timeout);

        Assert.Equal(ChannelMessageType.OutdateStateChecking, archive.TryPeekFrame(1)?.MessageType);
        Assert.True(archive.TryGetNextFrameTime([0, 1], true, out var next));
        Assert.Equal(archive.TryPeekFrame(0)!.Timestamp, next);
        server.Disconnect();
    }

    private sealed class Services : IServiceProvider, ICurrentUser
    {
        public string LoginName => "root";
        public string Password => "root";
        public TelreRex.Enterprise.Domain.Shared.UserId? UserId => null;
        public object? GetService(Type serviceType) => serviceType == typeof(ICurrentUser) ? this : null;
    }

    private sealed class NoBackups : IBackupChannelService
    {
        public bool IsActive => false;
        public Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, TimeRange range, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, DateTime time, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<IReadOnlyList<DaysOfChannelHistory>> GetBackupHistoryDaysAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken) => throw new NotSupportedException();
    }
}
