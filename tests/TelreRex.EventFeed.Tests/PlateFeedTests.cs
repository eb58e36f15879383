using System.Collections.ObjectModel;
using Catel.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.EventFeed.ViewModels;
using TelreRex.ServerPlugins.Tests;
using Xunit;
using Handlers = System.Collections.Generic.Dictionary<string, System.Func<object?[], object?>>;

namespace TelreRex.EventFeed.Tests;

/// <summary>
/// The plate widget's feed as the client makes it, with the analytics server's plate channel added
/// (the settings' "Add all"), against the server's stand-in: a plate read there reaches the
/// feed, up to the view model that decodes its pictures (WPF).
/// </summary>
public class PlateFeedTests
{
    [Fact]
    public async Task APlateReadOnTheAddedChannelOfTheAnalyticsServerReachesThePlateFeed()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        var server = await AnalyticsStandIn.ConnectWithChannelsAsync(standIn, "gate");
        var servers = Fake<IServerProvider>.Of(new Handlers { ["get_Servers"] = _ => new ReadOnlyObservableCollection<IServer>([server]) });
        var channels = new ChannelsProvider(servers, Fake<IDispatcherService>.Of(new Handlers { ["BeginInvoke"] = a => { ((Action)a[0]!)(); return null; } }));
        var links = new AnalyticsLinkService(channels);
        var options = Fake<IAppOptions>.Of(new Handlers { ["get_IncludeTestEvents"] = _ => false });
        var source = new AnalyticsEventSource(links, servers, channels, Fake<INotificationService>.Of(new Handlers { ["NotifyAsync"] = _ => Task.CompletedTask }),
            new AppEventsLog(NullLoggerFactory.Instance), options);
        var storage = Fake<IUserSettingsStorage>.Of(new Handlers { ["add_BeforeSave"] = _ => null, ["remove_BeforeSave"] = _ => null, ["Deserialize"] = a => ((Delegate)a[1]!).DynamicInvoke() });
        var reached = new TaskCompletionSource<CarNumberEvent>();
        var events = Fake<IAnalyticsEventsFactory>.Of(new Handlers { ["GetEventViewModelAsync"] = a => { reached.TrySetResult((CarNumberEvent)a[0]!); return Task.FromException<Client.ViewModels.AnalyticsEventViewModel>(new NotSupportedException("WPF")); } });
        // made on the UI thread, whose context the feed keeps
        var context = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        var feed = new ViewModels.EventFeed(source, new AnalyticsChannelProvider(new ChannelPresentationWatcher(channels, links)), links, storage, options,
            Fake<IBackgroundTaskService>.Of(new Handlers()), events, new ScheduleOptions(storage));
        SynchronizationContext.SetSynchronizationContext(context);
        feed.Initialize(new CarNumberWidget());

        // the settings' "Add all" (CarNumberSettingsViewModel, a WPF type): each of its modules in turn
        foreach (var module in new AnalyticsModule[] { AnalyticsModules.LicensePlateRecognition, AnalyticsModules.NeuroLicensePlateRecognition })
            feed.AddAnalyticsChannelsByType(module);
        Assert.Equal(channels.AllChannels.Single(), Assert.Single(feed.Channels).Channel);
        // "plate 0 A123BC77" on the stand-in's input, until the feed's event stream is open
        for (var i = 0; i < 50 && !reached.Task.IsCompleted; i++)
        {
            standIn.PublishEvent("analytics", new JObject { ["id"] = Guid.NewGuid().ToString(), ["channel"] = 0, ["timestamp"] = DateTime.UtcNow, ["event"] = "LicensePlateRecognition", ["number"] = "A123BC77" });
            await Task.WhenAny(reached.Task, Task.Delay(200));
        }

        var plate = await reached.Task.WaitAsync(TimeSpan.FromSeconds(1));
        Assert.Equal(("A123BC77", channels.AllChannels.Single().Marker), (plate.Number, plate.Source));
        feed.Dispose();
        server.Disconnect();
    }
}
