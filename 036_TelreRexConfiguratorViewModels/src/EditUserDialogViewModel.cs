using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits a user of a server through <see cref="Model"/> (access level, traffic limit, network
/// adapters) and, when one is typed, sets a new password. OK writes the changes to the server and
/// closes the dialog with true; cancel closes it with false.
/// </summary>
public class EditUserDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData NewPasswordProperty = RegisterProperty<EditUserDialogViewModel, string>(x => x.NewPassword);

    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    public IUserSettings Model { get; }

    public string NewPassword
    {
        get => GetValue<string>(NewPasswordProperty);
        set => SetValue(NewPasswordProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public TaskCommand OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public EditUserDialogViewModel(IUserSettings model, ITraceSystem traceSystem)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        OkCommand = new TaskCommand(ExecuteOkAsync);
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        Model.Dispose();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }

    private async Task ExecuteOkAsync()
    {
        try
        {
            if (!string.IsNullOrEmpty(NewPassword))
                Model.SetNewPassword(NewPassword);
            if (Model.HasUnsavedChanges)
                await Model.SaveAsync(_traceSystem.Trace, _lifetime.Token);
            CloseDialog?.Invoke(true);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.SetSettingError} {e.Message}");
        }
    }
}
