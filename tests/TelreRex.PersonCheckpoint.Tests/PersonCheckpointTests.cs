using System.Runtime.Serialization;
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.PersonCheckpoint.Controls;
using TelreRex.PersonCheckpoint.Core;
using TelreRex.PersonCheckpoint.ViewModels;
using TelreRex.EventFeed.Tests;
using TelreRex.UICommon;
using Xunit;
using ServerAbsenceReason = TelreRex.Analytics.SDK.AbsenceReason;
using ServerSessionStatus = TelreRex.Analytics.SDK.SessionStatus;
using Handlers = System.Collections.Generic.Dictionary<string, System.Func<object?[], object?>>;

namespace TelreRex.PersonCheckpoint.Tests;

/// <summary>
/// The person-checkpoint plug-in's jobs through its own classes, in the parts that need no desktop
/// framework (the view models and views are WPF and don't run here).
/// </summary>
public class PersonCheckpointTests
{
    private static readonly Marker Server = Marker.ForServer("analytics", "127.0.0.1", 5000);
    private static readonly Marker OtherServer = Marker.ForServer("analytics", "127.0.0.2", 5000);

    [Fact]
    public void The_live_feed_widget_takes_checkpoint_events_only_and_keeps_its_settings_over_a_reload()
    {
        var widget = (PersonCheckpointWidget)new PersonCheckpointPlugin().Descriptor.CreateWidget();
        var camera = Marker.ForCamera(Server, 1);

        Assert.True(widget.CanAddEvent(new StartPersonCheckpointEvent(camera, Server)));
        Assert.True(widget.CanAddEvent(new FaceDetectedEvent(camera, Server)));
        Assert.False(widget.CanAddEvent(new CarAlarmEvent(camera, Server)));

        widget.LeftLength = 2;
        widget.MaxEventCount = 0;
        var serializer = new DataContractSerializer(typeof(Widget), [typeof(PersonCheckpointWidget)]);
        using var stream = new MemoryStream();
        serializer.WriteObject(stream, widget);
        stream.Position = 0;
        var loaded = (PersonCheckpointWidget)serializer.ReadObject(stream)!;

        Assert.Equal(2, loaded.LeftLength);
        Assert.Equal(100, loaded.MaxEventCount);
        Assert.Contains(typeof(ModifyPersonCheckpointEvent), loaded.EventTypes);
        Assert.IsType<PersonCheckpointWidgetDescriptor>(loaded.Descriptor);
    }

    [Fact]
    public void The_search_filter_names_its_two_states_and_asks_the_server_for_their_sessions()
    {
        Assert.Equal("Есть необработанные", new SessionProcessedType(PersonCheckpointStatus.Off).Name);
        Assert.Equal("Все обработанные", new SessionProcessedType(PersonCheckpointStatus.On).Name);

        // The search sends these through the analytics plug-in, which casts them to the server's flags.
        Assert.Equal(ServerSessionStatus.Processed, (ServerSessionStatus)(byte)SessionStatus.Checked);
        Assert.Equal(ServerSessionStatus.Running | ServerSessionStatus.WithMissing, (ServerSessionStatus)(byte)SessionStatus.HasControl);
        Assert.Equal(ServerSessionStatus.All, (ServerSessionStatus)(byte)SessionStatus.Any);
    }

    [Fact]
    public void A_correction_offers_the_two_reasons_and_sends_the_values_the_server_stores()
    {
        var valid = new ReasonsAbsenceType(ReasonsAbsence.ValidReason);
        var invalid = new ReasonsAbsenceType(ReasonsAbsence.InvalidReason);

        Assert.Equal("Уважительная", valid.Description);
        Assert.Equal("Неуважительная", invalid.Description);
        Assert.Equal(ServerAbsenceReason.Respectful, (ServerAbsenceReason)valid.Reason);
        Assert.Equal(ServerAbsenceReason.Disrespectful, (ServerAbsenceReason)invalid.Reason);
        Assert.Equal(ReasonsAbsence.None, ReasonsAbsence.NN);
    }

    [Fact]
    public async Task A_checkpoint_offers_the_person_groups_of_its_own_server_and_selects_a_known_one()
    {
        ServiceLocator.Default.RegisterInstance<IPersonGroupService>(new Groups(
            new GroupList { ID = "staff", Name = "Staff", SourceServer = Server },
            new GroupList { ID = "guests", Name = "Guests", SourceServer = OtherServer },
            new GroupList { ID = "pupils", Name = "Pupils", SourceServer = Server }));
        var control = new ServerVideAnalyticsPersonGroupsControl(Server);

        await control.InitializeAvailableGroupsAsync(CancellationToken.None);
        control.UpdateGroup("pupils");

        Assert.Equal(["staff", "pupils"], control.AvailableElements.Select(x => x.ID));
        Assert.Equal("pupils", control.SelectedGroup.ID);
    }

    [Fact]
    public async Task A_group_set_while_the_groups_load_is_chosen_from_that_load()
    {
        var loading = new TaskCompletionSource();
        var service = new LoadingGroups(loading.Task, new GroupList { ID = "pupils", Name = "Pupils", SourceServer = Server });
        ServiceLocator.Default.RegisterInstance<IPersonGroupService>(service);
        var control = new ServerVideAnalyticsPersonGroupsControl(Server);

        var initializing = control.InitializeAvailableGroupsAsync(CancellationToken.None);
        control.UpdateGroup("pupils");
        loading.SetResult();
        await initializing;

        for (var i = 0; i < 500 && control.SelectedGroup == null; i++)
            await Task.Delay(10);
        Assert.Equal("pupils", control.SelectedGroup?.ID);
        Assert.Equal(1, service.Loads);
    }

    [Fact]
    public void A_new_time_that_fails_to_reach_the_server_goes_back_to_the_old_one()
    {
        var checkpoint = new PersonCheckpointsSettings("morning");
        checkpoint.UpdateData(Marker.ForCamera(Server, 1), new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(9.5)), DaysOfWeek.Anyday, ["staff"], false);
        var settings = Fake<IPersonCheckpointSettingsProvider>.Of(new Handlers
        {
            ["Update"] = _ => Task.FromException<IResponseStatus>(new HttpRequestException("analytics server unreachable")),
            ["BlockUpdateSettings"] = _ => null,
            ["UnBlockUpdateSettings"] = _ => null,
        });
        var channels = Fake<IChannelsProvider>.Of(new Handlers { ["FindAnyChannel"] = _ => null });
        var viewModel = new PersonCheckpointSettingViewModel(checkpoint, channels, new Factory(), Fake<IAnalyticsLinkService>.Of(new Handlers()), settings);

        viewModel.EditTimeZoneCommand.Execute(null);
        viewModel.TimeZoneAdditionFormViewModel.SelectedTimeRange = new TimeRange(TimeSpan.FromHours(10), TimeSpan.FromHours(11));
        viewModel.AddTimeZoneCommand.Execute(null);

        Assert.Equal(new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(9.5)), checkpoint.Range);
        Assert.Equal(["staff"], checkpoint.Groups);
    }

    private sealed class Factory : IViewModelFactory
    {
        public IViewModel CreateViewModel(Type viewModelType, object dataContext, object tag = null!)
            => (IViewModel)Activator.CreateInstance(viewModelType)!;
    }

    private sealed class Groups(params GroupList[] groups) : IPersonGroupService
    {
        public Task<IReadOnlyList<GroupList>> GetAllGroupsAsync(CancellationToken cancellationToken)
            => Task.FromResult<IReadOnlyList<GroupList>>(groups);
    }

    // the first load waits for the test
    private sealed class LoadingGroups(Task loading, params GroupList[] groups) : IPersonGroupService
    {
        public int Loads { get; private set; }

        public async Task<IReadOnlyList<GroupList>> GetAllGroupsAsync(CancellationToken cancellationToken)
        {
            if (Loads++ == 0)
                await loading;
            return groups;
        }
    }
}
