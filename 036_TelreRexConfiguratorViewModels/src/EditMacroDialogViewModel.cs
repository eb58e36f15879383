using System.Collections;
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Settings;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits one macro of a server, a new one or one read from the server: its name and its steps. OK
/// writes the macro to the server and closes the dialog with it as the server holds it; cancel closes
/// it with null.
/// </summary>
public class EditMacroDialogViewModel : ViewModelBase, IDialogViewModel
{
    public class ConstructorArgs
    {
        public int Id { get; }

        public bool IsNew { get; }

        public VideoServer Server { get; }

        public ConstructorArgs(int id, bool isNew, VideoServer server)
        {
            Id = id;
            IsNew = isNew;
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }
    }

    /// <summary>
    /// The steps that the editor adds, in the order offered.
    /// </summary>
    public enum StepKind
    {
        RaiseAlarm,
        SaveRecordSpeed,
        RestoreRecordSpeed,
        SetRecordSpeed,
        TempSetRecordSpeed,
    }

    public static readonly PropertyData NameProperty = RegisterProperty<EditMacroDialogViewModel, string>(x => x.Name);
    public static readonly PropertyData IsLoadingProperty = RegisterProperty<EditMacroDialogViewModel, bool>(x => x.IsLoading);

    private readonly ConstructorArgs _args;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    public string Name
    {
        get => GetValue<string>(NameProperty);
        set => SetValue(NameProperty, value);
    }

    public bool IsLoading
    {
        get => GetValue<bool>(IsLoadingProperty);
        private set => SetValue(IsLoadingProperty, value);
    }

    public ObservableCollection<MacroCommandViewModel> Commands { get; } = new();

    /// <summary>
    /// The channels that a step may act on.
    /// </summary>
    public IReadOnlyList<int> ChannelIds { get; }

    public IReadOnlyList<StepKind> StepKinds { get; } = Enum.GetValues<StepKind>();

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command<StepKind> AddStepCommand { get; }

    public TaskCommand OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public EditMacroDialogViewModel(ConstructorArgs args, ITraceSystem traceSystem)
    {
        _args = args ?? throw new ArgumentNullException(nameof(args));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        ChannelIds = args.Server.VideoChannels.Select(channel => channel.ChannelId).ToArray();
        AddStepCommand = new Command<StepKind>(kind => Commands.Add(CreateViewModel(CreateStep(kind, ChannelIds.FirstOrDefault()))));
        OkCommand = new TaskCommand(ExecuteOkAsync, () => !IsLoading && !string.IsNullOrWhiteSpace(Name));
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        if (_args.IsNew)
            return;

        IsLoading = true;
        try
        {
            var settings = await _args.Server.GetMacroSettingsAsync(_args.Id, _lifetime.Token);
            Name = settings.Name;
            foreach (var command in settings.Commands)
                Commands.Add(CreateViewModel(command));
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.GetSettingError} {e.Message}");
        }
        finally
        {
            IsLoading = false;
        }
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        return base.CloseAsync();
    }

    private async Task ExecuteOkAsync()
    {
        var settings = new AutomationMacroSettings(_args.Id, Name, Commands.Select(viewModel => viewModel.Model));
        try
        {
            CloseDialog?.Invoke(await _args.Server.ApplyMacroSettingsAsync(settings, _traceSystem.Trace, _lifetime.Token));
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.SetSettingError} {e.Message}");
        }
    }

    private static MacroCommand CreateStep(StepKind kind, int channelId) => kind switch
    {
        StepKind.RaiseAlarm => new RaiseAlarmMacroCommand(channelId),
        StepKind.SaveRecordSpeed => new SaveRecordSpeedVariableMacroCommand(channelId, false),
        StepKind.RestoreRecordSpeed => new RestoreRecordSpeedVariableMacroCommand(channelId, false),
        StepKind.SetRecordSpeed => new SetRecordSpeedVariableMacroCommand(channelId, false, default(VideoRecordingMode)),
        _ => new TempSetRecordSpeedVariableMacroCommand(channelId, false, default(VideoRecordingMode)),
    };

    /// <summary>
    /// A step of a kind that the editor has no view model for is kept as it is, and can only be
    /// removed.
    /// </summary>
    private MacroCommandViewModel CreateViewModel(MacroCommand command) => command switch
    {
        RaiseAlarmMacroCommand raiseAlarm => new RaiseAlarmMacroCommandViewModel(raiseAlarm, Commands),
        SaveRecordSpeedVariableMacroCommand save => new SaveRecordSpeedVariableMacroCommandViewModel(save, Commands),
        RestoreRecordSpeedVariableMacroCommand restore => new RestoreRecordSpeedVariableMacroCommandViewModel(restore, Commands),
        SetRecordSpeedVariableMacroCommand set => new SetRecordSpeedVariableMacroCommandViewModel(set, Commands),
        TempSetRecordSpeedVariableMacroCommand tempSet => new TempSetRecordSpeedVariableMacroCommandViewModel(tempSet, Commands),
        _ => new InvalidMacroCommandViewModel(command, Commands),
    };
}
