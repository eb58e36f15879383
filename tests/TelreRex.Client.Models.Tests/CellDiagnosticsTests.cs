using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using Xunit;

namespace TelreRex.Client.Models.Tests;

/// <summary>
/// A video cell shows the errors of the sources it watches (its player, its server) through
/// ClientCore's DiagnosticTargetImplementation.
/// </summary>
public class CellDiagnosticsTests
{
    [Fact]
    public void An_archive_player_refused_for_the_connection_limit_shows_as_such_on_its_cell()
    {
        IReadOnlyList<IErrorDescriptor> shown = [];
        var cell = new DiagnosticTargetImplementation(errors => shown = errors);
        var player = new ErrorsContainer();
        cell.Watch(player);

        // What ArchiveProcessing.OnConnectionFail adds for the exception ArchiveVideoProcessingCollection throws.
        var server = Marker.ForServer("domination", "127.0.0.1");
        player.AddError(ErrorDescriptorFactory.CreateFrom(new PlayerConnectException(server, "Archive connection failed!", new ConnectionLimitReport())));

        // ArchiveVideoCellViewModel.SetHasLimitConnectionError's test.
        Assert.Contains(shown, x => x is PlayerConnectErrorDescriptor { ConnectionReport: ConnectionLimitReport });
    }

    [Fact]
    public void One_error_told_by_two_sources_shows_once_and_goes_with_the_last_of_them()
    {
        IReadOnlyList<IErrorDescriptor> shown = [];
        var cell = new DiagnosticTargetImplementation(errors => shown = errors);
        var player = new ErrorsContainer();
        var server = new ErrorsContainer();
        var playerWatch = cell.Watch(player);
        var serverWatch = cell.Watch(server);

        player.AddError(new UnknownErrorDescriptor("timeout"));
        server.AddError(new UnknownErrorDescriptor("timeout"));
        server.AddError(new PermissionErrorDescriptor("timeout"));
        Assert.Equal(2, shown.Count);

        serverWatch.Dispose();
        Assert.IsType<UnknownErrorDescriptor>(Assert.Single(shown));
        playerWatch.Dispose();
        Assert.Empty(shown);
    }
}
