/*
 * Edits one person checkpoint's settings: the channel (Marker), the time range and days of week,
 * and the person group. It pushes each user change to the server through
 * IPersonCheckpointSettingsProvider.Update. Catel maps Marker, Range, DaysOfWeek and Server onto
 * the PersonCheckpointsSettings model. OnPropertyChanged reacts to each change. If Update fails,
 * the model is restored from the _originalSettings snapshot and a warning may be shown. The
 * UpdatingFromServer flag on the model separates server-driven assignments from user edits.
 * Channels come in through drag and drop or SetChannel. Changing the server rebuilds the group
 * picker, whose selection changes are sent as group updates.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using MahApps.Metro.Controls.Dialogs;
using TelreRex.AnalyticsServer;
using TelreRex.Client.Controls;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.PersonCheckpoint.Controls;
using TelreRex.UICommon;
using SDK = TelreRex.Client.SDK;

namespace TelreRex.PersonCheckpoint.ViewModels;

public class PersonCheckpointSettingViewModel : ViewModelBase, IDropTarget, IEditableObject
{
    /// <summary>
    /// Rollback reads this copy of the settings. At first it is the same object as the model.
    /// SaveOriginSettings replaces it with a separate snapshot just before the time profile or the
    /// channel is changed.
    /// </summary>
    public PersonCheckpointsSettings _originalSettings;
    
    /// <summary>
    /// Created only once Server is set. Until then it is null, which is why every use of it is
    /// null-checked.
    /// </summary>
    public ServerVideAnalyticsPersonGroupsControl PersonGroupsControl
    {
        get => GetValue<ServerVideAnalyticsPersonGroupsControl>(PersonGroupsControlProperty);
        set => SetValue(PersonGroupsControlProperty, value);
    }

    public static readonly PropertyData PersonCheckpointConditionProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, PersonCheckpointsSettings>(
            x => x.PersonCheckpointCondition, null, validateValue: true);

    [Model]
    public PersonCheckpointsSettings PersonCheckpointCondition
    {
        get => GetValue<PersonCheckpointsSettings>(PersonCheckpointConditionProperty);
        // Sets UpdatingFromServer around the assignment, so OnPropertyChanged can tell model
        // loading apart from user edits and skip server updates.
        private set
        {
            value.UpdatingFromServer = true;
            SetValue(PersonCheckpointConditionProperty, value, true);
            value.UpdatingFromServer = false;
        }
    }

    public static readonly PropertyData MarkerProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, Marker>(
            x => x.Marker, null, validateValue: true);

    /// <summary>
    /// Mapped to the model's Marker. A change made by the user triggers a server update in
    /// OnPropertyChanged, and a successful one refreshes SavedName.
    /// </summary>
    [ViewModelToModel]
    public Marker Marker
    {
        get => GetValue<Marker>(MarkerProperty);
        set => SetValue(MarkerProperty, value);
    }

    public static readonly PropertyData SavedNameProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, string>(
            x => x.SavedName, null, validateValue: true);

    /// <summary>
    /// Display name of the channel that Marker points to, filled in by SetChannelName.
    /// </summary>
    public string SavedName
    {
        get => GetValue<string>(SavedNameProperty);
        set => SetValue(SavedNameProperty, value);
    }

    public static readonly PropertyData PersonGroupsProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, ObservableCollection<SDK.GroupList>>(
            x => x.PersonGroups, null, validateValue: true);

    /// <summary>
    /// The services are checked before the model is assigned. Assigning the model raises property
    /// changes, and OnPropertyChanged then uses these services.
    /// </summary>
    public PersonCheckpointSettingViewModel(PersonCheckpointsSettings model, IChannelsProvider channelsProvider,
        IViewModelFactory viewModelFactory, IAnalyticsLinkService analyticsLinkService,
        IPersonCheckpointSettingsProvider personCheckpointSettingsProvider)
    {
        ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        PersonCheckpointSettingsProvider = personCheckpointSettingsProvider ??
                                           throw new ArgumentNullException(nameof(personCheckpointSettingsProvider));

        EditTimeZoneCommand = new Command(EditTimeZone);

        CloseTimeProfileAdditionFormCommand = new Command(CloseTimeProfileAdditionForm);
        AddTimeZoneCommand = new Command(SaveTimeZone);

        TimeZoneAdditionFormViewModel = ViewModelFactory.CreateViewModel<TimeZoneAdditionFormViewModel>();

        // After this, _originalSettings still points at the live model rather than at a copy,
        // until SaveOriginSettings is first called.
        PersonCheckpointCondition = model ?? throw new ArgumentNullException(nameof(model));
        PersonCheckpointCondition.OnUpdateGroup += PersonCheckpointConditionOnOnUpdateGroup;
        _originalSettings = PersonCheckpointCondition;
    }

    /// <summary>
    /// Forwards a group change made on the model to the picker. Before a server is chosen there is
    /// no picker, so the call does nothing.
    /// </summary>
    private void PersonCheckpointConditionOnOnUpdateGroup(object sender, string groupId)
    {
        PersonGroupsControl?.UpdateGroup(groupId);
    }

    /// <summary>
    /// Copies DaysOfWeek, Group, Marker and Range into a new object with the same ID. Later edits
    /// to the live model therefore leave this snapshot unchanged, and Rollback can restore it.
    /// </summary>
    private void SaveOriginSettings()
    {
        _originalSettings = new PersonCheckpointsSettings(PersonCheckpointCondition.ID)
        {
            DaysOfWeek = PersonCheckpointCondition.DaysOfWeek,
            Group = PersonCheckpointCondition.Group,
            Marker = PersonCheckpointCondition.Marker,
            Range = PersonCheckpointCondition.Range
        };
    }
    
    /// <summary>
    /// Range and DaysOfWeek are assigned one after the other, so OnPropertyChanged sends two
    /// separate updates. If the second one fails, Rollback restores both values from the snapshot
    /// taken first.
    /// </summary>
    private void SaveTimeZone()
    {
        if (EditTimeZoneIsOpen)
        {
            SaveOriginSettings();
            
            var timeProfile = TimeZoneAdditionFormViewModel.GetTimeProfile();
            Range = new TimeRange(timeProfile.TimeRange.Start, timeProfile.TimeRange.End);
            DaysOfWeek = timeProfile.DaysOfWeek;
        }

        CloseTimeProfileAdditionForm();
    }
    
    public static readonly PropertyData EditTimeZoneIsOpenProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, bool>(
            x => x.EditTimeZoneIsOpen);

    /// <summary>
    /// While true, the provider is blocked from updating settings; see OnPropertyChanged.
    /// </summary>
    public bool EditTimeZoneIsOpen
    {
        get => GetValue<bool>(EditTimeZoneIsOpenProperty);
        set => SetValue(EditTimeZoneIsOpenProperty, value);
    }

    public TimeZoneAdditionFormViewModel TimeZoneAdditionFormViewModel { get; }
    private IChannelsProvider ChannelsProvider { get; }
    private IViewModelFactory ViewModelFactory { get; }
    private IAnalyticsLinkService AnalyticsLinkService { get; }
    public IPersonCheckpointSettingsProvider PersonCheckpointSettingsProvider { get; }

    public Command EditTimeZoneCommand { get; }
    public Command AddTimeZoneCommand { get; }
    public Command CloseTimeProfileAdditionFormCommand { get; }

    public static readonly PropertyData SelectedActionProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, SDK.IAutomationUserEvent>(
            x => x.SelectedAction, null, validateValue: true);

    public SDK.IAutomationUserEvent SelectedAction
    {
        get => GetValue<SDK.IAutomationUserEvent>(SelectedActionProperty);
        set => SetValue(SelectedActionProperty, value);
    }

    public static readonly PropertyData ServerAutomationsProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, ObservableCollection<SDK.IAutomationUserEvent>>(
            x => x.ServerAutomations, null, validateValue: true);

    /// <summary>
    /// Its token is passed to every Update call made by this view model.
    /// </summary>
    private Lifetime _lifetime = new();

    public ObservableCollection<SDK.IAutomationUserEvent> ServerAutomations
    {
        get => GetValue<ObservableCollection<SDK.IAutomationUserEvent>>(ServerAutomationsProperty);
        set => SetValue(ServerAutomationsProperty, value);
    }

    public static readonly PropertyData RangeProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, TimeRange>(
            x => x.Range, null, validateValue: true);

    /// <summary>
    /// Mapped to the model. A user change is sent to the server, and a failure is rolled back.
    /// </summary>
    [ViewModelToModel]
    public TimeRange Range
    {
        get => GetValue<TimeRange>(RangeProperty);
        set => SetValue(RangeProperty, value);
    }

    public static readonly PropertyData DaysOfWeekProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, DaysOfWeek>(
            x => x.DaysOfWeek, null, validateValue: true);

    [ViewModelToModel]
    public DaysOfWeek DaysOfWeek
    {
        get => GetValue<DaysOfWeek>(DaysOfWeekProperty);
        set => SetValue(DaysOfWeekProperty, value);
    }

    public static readonly PropertyData ServerProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, IServer>(
            x => x.Server, null, validateValue: true);

    /// <summary>
    /// Mapped to the model. Each non-null assignment rebuilds PersonGroupsControl for that server's
    /// Marker.
    /// </summary>
    [ViewModelToModel]
    public IServer Server
    {
        get => GetValue<IServer>(ServerProperty);
        set => SetValue(ServerProperty, value);
    }

    /// <summary>
    /// The form is seeded with a new TimeRange built from the current start and end, plus the
    /// current days. Edits in the form reach this view model only through SaveTimeZone.
    /// </summary>
    private void EditTimeZone()
    {
        EditTimeZoneIsOpen = true;

        TimeZoneAdditionFormViewModel.ResetValues(new TimeRange(Range.Start, Range.End), DaysOfWeek);
    }

    private void CloseTimeProfileAdditionForm()
    {
        EditTimeZoneIsOpen = false;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
    }

    private static IDialogCoordinator Coordinator { get; } = DialogCoordinator.Instance;

    /// <summary>
    /// This is async void, so exceptions cannot reach a caller. The catch below rolls back edits to
    /// Marker, Range or DaysOfWeek and swallows the error.
    /// </summary>
    protected override async void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        try
        {
            // The old control is unsubscribed before it is replaced, so a stale control cannot
            // send group updates. The new control then loads the groups available on the server.
            if (e.PropertyName == nameof(Server) && Server != null)
            {
                if (PersonGroupsControl != null)
                {
                    PersonGroupsControl.PropertyChanged -= PersonGroupsControlOnPropertyChanged;
                }

                PersonGroupsControl = new ServerVideAnalyticsPersonGroupsControl(Server.Marker);
                PersonGroupsControl.PropertyChanged += PersonGroupsControlOnPropertyChanged;
                await PersonGroupsControl.InitializeAvailableGroupsAsync(CancellationToken.None).ConfigureAwait(false);
            }

            // Changes made while the model is being loaded only refresh the channel name and never
            // call Update.
            if (PersonCheckpointCondition?.UpdatingFromServer ?? false)
            {
                if (e.PropertyName == nameof(Marker))
                {
                    SetChannelName();
                }

                return;
            }

            if (e.PropertyName == nameof(Marker))
            {
                // The whole condition is sent, not just the changed marker. On failure the marker
                // returns to the snapshot and the channel name is left as it was.
                var resultUpdate = await PersonCheckpointSettingsProvider.Update(new[] { PersonCheckpointCondition }, _lifetime.Token);
                if (resultUpdate is not SuccessResponse)
                {
                    Rollback();
                    await ShowFailedMessage(resultUpdate);
                    return;
                }

                SetChannelName();
            }
            else if (e.PropertyName is nameof(Range) or nameof(DaysOfWeek))
            {
                // The throw sends control into the catch, which calls Rollback a second time with
                // the same snapshot values.
                var resultUpdate = await PersonCheckpointSettingsProvider.Update(new[] { PersonCheckpointCondition }, _lifetime.Token);
                if (resultUpdate is not SuccessResponse)
                {
                    Rollback();
                    await ShowFailedMessage(resultUpdate);
                    throw new Exception();
                }
            }
            else if (e.PropertyName is nameof(EditTimeZoneIsOpen))
            {
                // Opening the time profile form blocks provider setting updates, and closing it by
                // save or cancel unblocks them. Each open is therefore matched by one close.
                if (EditTimeZoneIsOpen)
                {
                    PersonCheckpointSettingsProvider.BlockUpdateSettings();
                }
                else
                {
                    PersonCheckpointSettingsProvider.UnBlockUpdateSettings();
                }
            }
        }
        catch (Exception)
        {
            // Only changes that were sent to the server are rolled back. Exceptions from a server
            // change or from the edit-form flag are ignored.
            if (e.PropertyName is nameof(Marker) or nameof(Range) or nameof(DaysOfWeek))
            {
                Rollback();
            }
        
        }
        
    }

    private void Rollback()
    {
        // A snapshot from SaveOriginSettings has no Groups; the current ones are kept then.
        PersonCheckpointCondition.UpdateData(_originalSettings.Marker, _originalSettings.Range, _originalSettings.DaysOfWeek, _originalSettings.Groups ?? PersonCheckpointCondition.Groups, false);
    }

    /// <summary>
    /// Only CheckpointRunningResponse and AccessDeniedResponse show a dialog. Any other failed
    /// response rolls back silently. ConfigureAwait(true) resumes on the captured context after the
    /// dialog closes.
    /// </summary>
    private async Task ShowFailedMessage(IResponseStatus resultUpdate)
    {
        if (resultUpdate is CheckpointRunningResponse)
        {
            await Coordinator.ShowMessageAsync(this, "Внимание!", "Нельзя обновить расписание пока оно выполняется",
                MessageDialogStyle.Affirmative, new MetroDialogSettings()
                {
                    AnimateShow = true,
                    AnimateHide = true,
                    ColorScheme = MetroDialogColorScheme.Theme,
                    DefaultButtonFocus = MessageDialogResult.Affirmative,
                    AffirmativeButtonText = Language.Ok
                }).ConfigureAwait(true);
        }

        if (resultUpdate is AccessDeniedResponse)
        {
            await Coordinator.ShowMessageAsync(this, "Внимание!", "Недостаточно прав для обновления расписания",
                MessageDialogStyle.Affirmative, new MetroDialogSettings()
                {
                    AnimateShow = true,
                    AnimateHide = true,
                    ColorScheme = MetroDialogColorScheme.Theme,
                    DefaultButtonFocus = MessageDialogResult.Affirmative,
                    AffirmativeButtonText = Language.Ok
                }).ConfigureAwait(true);
        }
    }


    /// <summary>
    /// Searches the channels for Marker. If none is found, a fixed fallback text is shown in place
    /// of a name.
    /// </summary>
    private void SetChannelName()
    {
        var channel = ChannelsProvider.FindAnyChannel(Marker);
        SavedName = channel?.Name ?? "Нет доступа к каналу";
    }

    public static readonly PropertyData GroupListProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, SDK.GroupList>(
            x => x.GroupList, null, validateValue: true);

    /// <summary>
    /// Mirrors the picker's SelectedGroup. It is set even when the picker changed its own
    /// selection.
    /// </summary>
    public SDK.GroupList GroupList
    {
        get => GetValue<SDK.GroupList>(GroupListProperty);
        set => SetValue(GroupListProperty, value);
    }

    public static readonly PropertyData PersonGroupsControlProperty =
        RegisterProperty<PersonCheckpointSettingViewModel, ServerVideAnalyticsPersonGroupsControl>(
            x => x.PersonGroupsControl, null, validateValue: true);

    /// <summary>
    /// The group held before the change is kept so a failed or throwing update can restore it.
    /// groupSent marks that the model was already changed before the exception.
    /// </summary>
    private async void PersonGroupsControlOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        var oldGroup = PersonCheckpointCondition.Group;
        var groupSent = false;
        try
        {
            if (e.PropertyName == nameof(PersonGroupsControl.SelectedGroup))
            {
                GroupList = PersonGroupsControl.SelectedGroup;
                // When the picker changes the selection itself, only GroupList is updated. Only a
                // selection made by the user is written to the model and sent to the server.
                if (!PersonGroupsControl.UpdatingSelf)
                {
                    groupSent = true;
                    PersonCheckpointCondition.UpdateGroup(GroupList);
                    var resultUpdate =
                        await PersonCheckpointSettingsProvider.Update(new[] { PersonCheckpointCondition },
                            _lifetime.Token);
                    if (resultUpdate is not SuccessResponse)
                    {
                        PersonCheckpointCondition.UpdateGroup(oldGroup);
                        await ShowFailedMessage(resultUpdate);
                    }
                }
            }
        }
        catch (Exception)
        {
            // The group is restored only if the model had already been changed and an earlier
            // group existed.
            if (groupSent && oldGroup != null)
            {
                PersonCheckpointCondition.UpdateGroup(oldGroup);
            }
        }
    }

    public ObservableCollection<SDK.GroupList> PersonGroups
    {
        get => GetValue<ObservableCollection<SDK.GroupList>>(PersonGroupsProperty);
        set => SetValue(PersonGroupsProperty, value);
    }
    
    /// <summary>
    /// The channel must pass both CanAddChannel and CanAddChannelInUserListNoAdam. Otherwise
    /// nothing changes.
    /// </summary>
    public void SetChannel(IServerChannel channel)
    {
        if (CanAddChannel(channel, AnalyticsLinkService, out var server))
        {
            if (!channel.CanAddChannelInUserListNoAdam())
            {
                return;
            }

            // The snapshot is taken before Marker changes, so a failed update restores the
            // previous channel. Marker is set before Server, so the update is sent before the
            // group picker is rebuilt.
            SaveOriginSettings();

            Marker = channel.UniqueMarker;
            Server = server;
        }
    }

    /// <summary>
    /// Returns true when the channel's modules produce FaceIdentifiedEvent. server is the first
    /// analyzer server that has PersonCheckpointSettings. The result does not depend on finding
    /// such a server, so it can be true while server is null.
    /// </summary>
    public static bool CanAddChannel(IServerChannel channel, IAnalyticsLinkService analyticsLinkService, out IServer? server)
    {
        var types = analyticsLinkService.GetChannelModules(channel).SelectMany(m => m.GetAnalyticsEventTypes())
            .Distinct().ToList();
        var analyzer = analyticsLinkService.GetAnalyzers(channel);
        server = null;
        // Items that are not AnalyticsChannel leave server unchanged. An AnalyticsChannel without
        // checkpoint settings resets it to null. The loop stops at the first server that has
        // settings.
        foreach (var serverChannel in analyzer)
        {
            if (serverChannel is AnalyticsChannel analyzerChannel)
            {
                server = analyzerChannel.Server;
                if (analyzerChannel.Server?.Analytics?.PersonCheckpointSettings != null)
                {
                    break;
                }
                else
                {
                    server = null;
                }
            }
        }
        return types.Any(x => x == typeof(FaceIdentifiedEvent));
    }

    /// <summary>
    /// Effects are set only for channels that pass CanAddChannelInUserListNoAdam. Other data keeps
    /// the default effect, so no drop is offered.
    /// </summary>
    public void DragOver(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel channel)
        {
            if (!channel.CanAddChannelInUserListNoAdam())
            {
                return;
            }

            // если можно добавить
            dropInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
        }
    }

    /// <summary>
    /// The check is repeated on drop. SetChannel then applies its own CanAddChannel test, so a
    /// channel can be accepted for dragging and still be ignored.
    /// </summary>
    public void Drop(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel channel)
        {
            if (!channel.CanAddChannelInUserListNoAdam())
            {
                return;
            }

            SetChannel(channel);
        }
    }

    /// <summary>
    /// Both handlers are removed so the model and the picker no longer call into this view model
    /// after it closes.
    /// </summary>
    protected override Task CloseAsync()
    {
        if (PersonCheckpointCondition != null)
        {
            PersonCheckpointCondition.OnUpdateGroup -= PersonCheckpointConditionOnOnUpdateGroup;
        }
        
        if (PersonGroupsControl != null)
        {
            PersonGroupsControl.PropertyChanged -= PersonGroupsControlOnPropertyChanged;
        }
        return base.CloseAsync();
    }
}
