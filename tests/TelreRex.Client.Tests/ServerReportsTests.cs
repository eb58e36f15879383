using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Catel.Services;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.Models;
using TelreRex.EventFeed.Tests;
using TelreRex.UICommon.Collections;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// What the servers report, as the client lists it: the analytics conditions of every server and
/// the texts of their log messages.
/// </summary>
public class ServerReportsTests
{
    [Fact]
    public void The_conditions_of_a_server_that_restarts_while_its_first_listing_waits_on_the_dispatcher_are_listed_once()
    {
        var posted = new Queue<Action>();
        var dispatcher = Fake<IDispatcherService>.Of(new Dictionary<string, Func<object?[], object?>> { ["BeginInvoke"] = a => { posted.Enqueue((Action)a[0]!); return null; } });
        PropertyChangedEventHandler? stateChanged = null;
        IServer server = null!;
        var conditions = Fake<IServerConditions>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["GetConditionsAsync"] = _ => Task.FromResult(new ServerConditionsResponse([new ClassCountingCondition("people") { Server = server }]))
        });
        var analytics = Fake<IServerAnalytics>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_ServerConditions"] = _ => conditions });
        server = Fake<IServer>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["get_Analytics"] = _ => analytics,
            ["get_ServerState"] = _ => ServerState.Running,
            ["get_Marker"] = _ => Marker.ForServer("telrerex", "10.0.0.5", 7000),
            ["get_UniqueMarker"] = _ => Marker.ForServer("telrerex", "10.0.0.5", 7000),
            ["add_PropertyChanged"] = a => stateChanged += (PropertyChangedEventHandler)a[0]!,
            ["remove_PropertyChanged"] = a => stateChanged -= (PropertyChangedEventHandler)a[0]!,
        });
        var servers = Fake<IServerProvider>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["get_Servers"] = _ => new ReadOnlyObservableCollection<IServer>(new ObservableCollection<IServer>([server]))
        });
        var provider = new ClassCountingConditionProvider(servers, dispatcher);

        // The server is running again before the dispatcher has listed what it read at the start.
        stateChanged!(server, new PropertyChangedEventArgs(nameof(IServer.ServerState)));
        while (posted.TryDequeue(out var action))
            action();

        Assert.Equal("people", Assert.Single(provider.AllConditions).ID);
    }

    [Fact]
    public void A_server_list_that_is_reset_lists_the_conditions_of_every_server_in_it()
    {
        var dispatcher = Fake<IDispatcherService>.Of(new Dictionary<string, Func<object?[], object?>> { ["BeginInvoke"] = a => { ((Action)a[0]!)(); return null; } });
        IServer Server(string condition)
        {
            var conditions = Fake<IServerConditions>.Of(new Dictionary<string, Func<object?[], object?>>
            {
                ["GetConditionsAsync"] = _ => Task.FromResult(new ServerConditionsResponse([new ClassCountingCondition(condition)]))
            });
            var analytics = Fake<IServerAnalytics>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_ServerConditions"] = _ => conditions });
            return Fake<IServer>.Of(new Dictionary<string, Func<object?[], object?>>
            {
                ["get_Analytics"] = _ => analytics, ["add_PropertyChanged"] = _ => null, ["remove_PropertyChanged"] = _ => null
            });
        }
        var list = new AdvancedObservableCollection<IServer>();
        var servers = new ReadOnlyObservableCollection<IServer>(list);
        var provider = new ClassCountingConditionProvider(Fake<IServerProvider>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_Servers"] = _ => servers }), dispatcher);

        list.SetItems([Server("people"), Server("cars")]);

        Assert.Equal(["people", "cars"], provider.AllConditions.Select(x => x.ID));
    }

    [Fact]
    public void A_disk_warning_without_disk_models_counts_the_disks_from_one_as_mount_messages_do()
    {
        // Texts that show only their argument; every other text stays its key, as before any language is set.
        Global.Language.Initialize(Fake<ILanguageService>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["GetString"] = a => a[0] is "Event_HddSataLogMessage" or "Event_HddSmartLogMessage" or "Event_MountDiskLogMessage" ? "{0}" : null
        }));
        var builder = new ServerLogMessageDescriptionBuilder(_ => null, _ => null);
        var firstAndThird = new BitArray([true, false, true]);

        Assert.Equal("1", builder.BuildDescription(new MountDiskLogMessage { DiskIndex = 0 }, m => m.ToString()!));
        Assert.Equal("SATA1, SATA3", builder.BuildDescription(new HddSataLogMessage { Mask = firstAndThird }, m => m.ToString()!));
        Assert.Equal("SATA1, SATA3", builder.BuildDescription(new HddSmartLogMessage { Mask = firstAndThird }, m => m.ToString()!));
    }
}
