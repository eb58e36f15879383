using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A settings page of a server over one settings object, which the view edits through
/// <see cref="Model"/>: apply writes the changes to the server, refresh reads the settings again.
/// </summary>
public abstract class SettingsPageViewModel<TSettings> : ViewModelBase
    where TSettings : class, ISettings
{
    public static readonly PropertyData ModelProperty = RegisterProperty<SettingsPageViewModel<TSettings>, TSettings>(x => x.Model);
    public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<SettingsPageViewModel<TSettings>, bool>(x => x.HasUnsavedChanges);
    public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<SettingsPageViewModel<TSettings>, bool>(x => x.HasExternalChanges);

    private readonly Func<TSettings> _create;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    [Model(SupportIEditableObject = false)]
    public TSettings Model
    {
        get => GetValue<TSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasExternalChanges => GetValue<bool>(HasExternalChangesProperty);

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public TaskCommand ApplySettingsCommand { get; }

    public Command RefreshSettingsCommand { get; }

    protected SettingsPageViewModel(Func<TSettings> create, ITraceSystem traceSystem)
    {
        _create = create ?? throw new ArgumentNullException(nameof(create));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        Model = _create();
        ApplySettingsCommand = new TaskCommand(ExecuteApplySettingsAsync, () => HasUnsavedChanges);
        RefreshSettingsCommand = new Command(ExecuteRefresh);
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        Model.Dispose();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }

    private async Task ExecuteApplySettingsAsync()
    {
        try
        {
            await Model.SaveAsync(_traceSystem.Trace, _lifetime.Token);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.SetSettingError} {e.Message}");
        }
    }

    private void ExecuteRefresh()
    {
        var old = Model;
        Model = _create();
        old.Dispose();
    }
}
