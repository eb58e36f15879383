using System.Collections.ObjectModel;
using Catel.IoC;
using Catel.MVVM;
using Newtonsoft.Json.Linq;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.ClientCore.Helpers;
using TelreRex.EventFeed.Tests;
using TelreRex.Reports.HeatMaps.ViewModels;
using TelreRex.Reports.PeopleCounter;
using TelreRex.Reports.ViewModels;
using TelreRex.Reports.Visitors;
using TelreRex.ServerPlugins.Tests;
using TelreRex.UICommon;
using Xunit;

namespace TelreRex.Reports.Tests;

/// <summary>
/// The reports widget as the client shows it: each report's view model made by Catel's view-model
/// factory from the client's services, and a report asked of the analytics server (its stand-in)
/// through the analytics plug-in (026).
/// </summary>
public class ReportsWidgetTests
{
    private static readonly DateTime Day = new(2026, 3, 2);

    [Fact]
    public async Task TheReportsAreMadeFromTheClientsServicesAndTheHeatMapCountsWhereTheEventsWere()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        var server = await AnalyticsStandIn.ConnectWithChannelsAsync(standIn, "Зал");
        var channel = Assert.Single(server.Channels);
        var index = channel.ChannelID;
        var region = new JObject { ["Location"] = "0.5, 0", ["Size"] = "0.5, 0.5" };
        standIn.AddEvent("events", new JObject { ["event"] = "HumanDetected", ["channel"] = index, ["region"] = region, ["timestamp"] = Day.AddHours(10) });
        standIn.AddEvent("events", new JObject { ["event"] = "ZoneActive", ["channel"] = index, ["zone"] = 1, ["timestamp"] = Day.AddHours(10) });
        standIn.AddEvent("events", new JObject { ["event"] = "ZoneInactive", ["channel"] = index, ["zone"] = 1, ["timestamp"] = Day.AddHours(12) });

        var locator = new ServiceLocator();
        locator.RegisterType<IViewModelFactory, ViewModelFactory>();
        locator.RegisterInstance<IUserSettingsStorage>(new StubUserSettingsStorage(null!));
        locator.RegisterInstance<IChannelsProvider>(new Channels(server.Channels));
        locator.RegisterInstance(Unused<IAppOptions>());
        locator.RegisterInstance(Unused<IBackgroundTaskService>());
        // App's, ClientCore's Loader's and the plug-in's lines
        locator.RegisterType<ExportReportService>();
        locator.RegisterType<HeatMaps.HeatMapPresentationParams>(RegistrationType.Singleton);
        locator.RegisterType<IAnalyticsLinkService, AnalyticsLinkService>(RegistrationType.Singleton);
        locator.RegisterType<IChannelPresentationWatcher, ChannelPresentationWatcher>(RegistrationType.Transient);
        locator.RegisterType<ICounterReportSaveSettingsService, CounterReportSaveSettingsService>(RegistrationType.Transient);
        new VisitorsReportServiceContainer().RegisterServices(locator);
        var widget = (ReportsWidgetViewModel)locator.ResolveType<IViewModelFactory>().CreateViewModel(typeof(ReportsWidgetViewModel), new ReportsWidget());
        await widget.InitializeViewModelAsync();

        // The device-activity report's view model makes the channel tree's at once, which needs WPF.
        foreach (var report in widget.Reports.Where(r => r is not ViewModels.DeviceActivityReport))
        {
            widget.SelectedReport = report;
            Assert.IsType(report.MainViewModelType, widget.CurrentViewModel);
        }

        var heatMap = Assert.IsType<HeatMapReportViewModel>(widget.CurrentViewModel);
        heatMap.Channels.Add(new ChannelForSearching(channel.Marker, channel.Name));
        heatMap.SelectedDateRange = new DateRange(Day, Day);
        heatMap.FormReportCommand.Execute(null);
        for (var wait = 0; heatMap.CurrentReportModel is not { IsSearchInProgress: false } && wait < 500; wait++)
            await Task.Delay(20);

        var data = Assert.Single(heatMap.CurrentReportModel.ChannelReports).ResultData;
        // The event's region centre, three quarters across and a quarter down.
        Assert.Equal(1f, data.GetData()[data.Height / 4 * data.Width + data.Width * 3 / 4]);
        Assert.Equal(1f, data.GetData().Sum());

        // The device-activity report of one day, asked as its view model does.
        var activity = await new DeviceActivity.DeviceActivityRequestSender(locator.ResolveType<IAnalyticsLinkService>())
            .GetDeviceActivityReportModelAsync(new Client.SDK.Reports.DeviceActivityReportRequest(Day, Day, TimeSpan.Zero, TimeSpan.Zero, UICommon.DaysOfWeek.Anyday, [channel]), default);
        Assert.Equal(2, Assert.Single(Assert.Single(activity.ChannelsReports).ZonesActivities).Active);
        server.Disconnect();
    }

    [Fact]
    public void TheHeatMapOfTwoServersStopsSearchingWhenOneHadFinishedBeforeItWasLinked()
    {
        var merged = new Client.SDK.Reports.LinkedHeatMapReport();
        var searching = new Client.SDK.Reports.HeatMapReport { IsSearchInProgress = true };
        merged.AddLink(new Client.SDK.Reports.HeatMapReport());
        merged.AddLink(searching);
        searching.IsSearchInProgress = false;
        Assert.False(merged.IsSearchInProgress);
    }

    [Fact]
    public async Task TheHeatMapOfTwoServersHoldsTheChannelsOfBoth()
    {
        var camera = Marker.ForCamera(Marker.ForServer("domination", "127.0.0.1"), 0);
        IServerChannel Analyzer(int delay) => Fake<IServerChannel>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["get_Server"] = _ => Fake<IServer>.Of(new Dictionary<string, Func<object?[], object?>>
            {
                ["get_Analytics"] = _ => Fake<IServerAnalytics>.Of(new Dictionary<string, Func<object?[], object?>>
                {
                    ["get_ReportsBuilder"] = _ => Fake<IReportBuilder>.Of(new Dictionary<string, Func<object?[], object?>>
                    {
                        ["GetHeatMapReportAsync"] = args => Task.Delay(delay).ContinueWith(_ =>
                        {
                            var report = new Client.SDK.Reports.HeatMapReport();
                            report.AddReport(new Client.SDK.Reports.HeatMapChannelReport(camera, (Client.SDK.Reports.HeatMapReportRequest)args[0]!));
                            return report;
                        }),
                    }),
                }),
            }),
        });
        IServerChannel[] analyzers = [Analyzer(0), Analyzer(200)];
        var links = Fake<IAnalyticsLinkService>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["GetAllAnalyzersVeryVeryBad"] = _ => analyzers,
        });

        var model = await new HeatMaps.HeatMapRequestSender(links)
            .GetHeatMapReportModelAsync(new Client.SDK.Reports.HeatMapReportRequest { Channels = [Unused<IServerChannel>()] }, default);

        Assert.Equal(2, model.ChannelReports.Count);
    }

    private static T Unused<T>() where T : class => Fake<T>.Of(new Dictionary<string, Func<object?[], object?>>());

    internal sealed class Channels(IEnumerable<IServerChannel> channels) : IChannelsProvider
    {
        public ReadOnlyObservableCollection<IServerChannel> AllChannels { get; } = new([.. channels]);

        public ReadOnlyObservableCollection<IServerChannel> EnabledChannels => AllChannels;

        public IServerChannel? FindAnyChannel(Marker marker) => AllChannels.FirstOrDefault(c => c.Marker == marker);

        public IServerChannel? FindEnabledChannel(Marker marker) => FindAnyChannel(marker);
    }
}
