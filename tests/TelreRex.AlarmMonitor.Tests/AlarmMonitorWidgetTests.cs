using System.Collections.ObjectModel;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.AlarmMonitor.ViewModels;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using TelreRex.EventFeed.Tests;
using Xunit;

namespace TelreRex.AlarmMonitor.Tests;

/// <summary>
/// The alarm monitor's widget as the client makes it (the view-model factory over App's and the
/// plug-in's registrations): the profile it starts with and the one chosen in its editor become the
/// profile of the widget and of its header.
/// </summary>
public class AlarmMonitorWidgetTests
{
    [Fact]
    public async Task TheWidgetFollowsTheProfileOfItsModel()
    {
        var entrance = new AlarmMonitorProfile("Вход");
        var store = new AlarmMonitorProfile("Склад");
        var locator = new ServiceLocator();
        locator.RegisterType<IViewModelFactory, ViewModelFactory>();
        locator.RegisterInstance<IUserSettingsStorage>(new StubUserSettingsStorage(new[] { entrance, store }));
        locator.RegisterInstance(Fake<IChannelsProvider>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_EnabledChannels"] = _ => new ReadOnlyObservableCollection<IServerChannel>([]) }));
        locator.RegisterInstance(Unused<IEventSource>());
        locator.RegisterInstance(Unused<IChannelsPinsProvider>());
        locator.RegisterInstance(Unused<ISoundDescriptionManager>());
        locator.RegisterInstance(Unused<IDialogService>());
        // App's, ClientCore's Loader's and the plug-in's lines
        locator.RegisterType<IScheduleOptions, ScheduleOptions>(RegistrationType.Singleton);
        locator.RegisterType<IAnalyticsLinkService, AnalyticsLinkService>(RegistrationType.Singleton);
        locator.RegisterType<SoundPlayer, SoundPlayer>(RegistrationType.Singleton, true);
        locator.RegisterType<IAlarmMonitorProfilesService, AlarmMonitorProfilesService>();
        var widget = (AlarmMonitorWidgetViewModel)locator.ResolveType<IViewModelFactory>().CreateViewModel(typeof(AlarmMonitorWidgetViewModel), new AlarmMonitorWidget());
        // The panel's view model needs WPF's dispatcher: the editor is shown in its place.
        widget.EnterEditMode();

        await widget.InitializeViewModelAsync();
        Assert.Same(entrance, widget.SelectedProfile);

        var editor = widget.AlarmMonitorEditorViewModel;
        editor.SelectedProfile = editor.ProfilesList.Single(x => x.Profile == store);

        Assert.Equal((store.ProfileID, store), (widget.Widget.SelectedProfileID, widget.SelectedProfile));
    }

    private static T Unused<T>() where T : class => Fake<T>.Of(new Dictionary<string, Func<object?[], object?>>());
}
