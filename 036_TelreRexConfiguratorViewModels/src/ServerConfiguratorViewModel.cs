/*
 * Abstract Catel view model for one server: name, host, port, state, version, reconnect countdown
 * and configuration-error context are copied one way from Model, while subclasses fill Settings
 * and track the selected entry. Changing SelectedSetting raises Stopped on the previous descriptor
 * and Restarted on the new one. The connect and change-password commands may open dialogs in the
 * host named by DialogHostId, then call the subclass's ConnectAsync. One cancellation source,
 * created in the constructor, supplies the dialogs' token and is cancelled and disposed when the
 * view model is cancelled.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TelreRex.Configurator.ViewModels;

public abstract class ServerConfiguratorViewModel : ViewModelBase
{
    /// <summary>
    /// Registrations whose names match properties on Model are filled from it by the
    /// ViewModelToModel attributes below.
    /// </summary>
    public static readonly PropertyData NameProperty = RegisterProperty<ServerConfiguratorViewModel, string>(x => x.Name);
    public static readonly PropertyData HostProperty = RegisterProperty<ServerConfiguratorViewModel, string>(x => x.Host);
    public static readonly PropertyData PortProperty = RegisterProperty<ServerConfiguratorViewModel, uint>(x => x.Port);
    public static readonly PropertyData ServerStateProperty = RegisterProperty<ServerConfiguratorViewModel, ServerState>(x => x.ServerState);
    public static readonly PropertyData DisplayVersionProperty = RegisterProperty<ServerConfiguratorViewModel, Version>(x => x.DisplayVersion);
    public static readonly PropertyData TimeToReconnectProperty = RegisterProperty<ServerConfiguratorViewModel, int>(x => x.TimeToReconnect);
    public static readonly PropertyData ModelProperty = RegisterProperty<ServerConfiguratorViewModel, IServer>(x => x.Model);
    public static readonly PropertyData InvalidConfigurationContextProperty = RegisterProperty<ServerConfiguratorViewModel, InvalidConfigurationContext?>(x => x.InvalidConfigurationContext);
    /// <summary>
    /// Registers OnSelectedSettingChanged so descriptor events follow every change of selection;
    /// the default is null.
    /// </summary>
    public static readonly PropertyData SelectedSettingProperty = RegisterProperty<ServerConfiguratorViewModel, ISettingsDescriptor?>(x => x.SelectedSetting, default(ISettingsDescriptor), OnSelectedSettingChanged);
    public static readonly PropertyData SelectedSettingIndexProperty = RegisterProperty<ServerConfiguratorViewModel, int>(x => x.SelectedSettingIndex);
    
    private readonly Services.IDialogService _dialogService;
    private readonly IViewModelFactory _viewModelFactory;
    protected readonly IServersProvider<IVideoServer> _videoServersProvider;
    /// <summary>
    /// Its token is passed to every dialog shown here, so cancelling the view model can end a
    /// dialog still open.
    /// </summary>
    private readonly CancellationTokenSource _lifetime;

    public abstract string DialogHostId { get; }
    
    /// <summary>
    /// OneWay mapping: values flow from Model to the view model only, which is why these properties
    /// have no setters.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ServerState ServerState => GetValue<ServerState>(ServerStateProperty);
    
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public Version DisplayVersion => GetValue<Version>(DisplayVersionProperty);
    
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public int TimeToReconnect => GetValue<int>(TimeToReconnectProperty);
    
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Name => GetValue<string>(NameProperty);
    
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Host => GetValue<string>(HostProperty);
    
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public uint Port => GetValue<uint>(PortProperty);
    
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public InvalidConfigurationContext? InvalidConfigurationContext => GetValue<InvalidConfigurationContext?>(InvalidConfigurationContextProperty);
    
    public Command CopyInvalidConfigurationContextCommand { get; }
    
    public Command ConnectCommand { get; }
    
    public Command ChangePasswordCommand { get; }
    
    public ISettingsDescriptor? SelectedSetting
    {
        // The null-forgiving operator only quiets the compiler; the value stays null until a
        // descriptor is selected.
        get => GetValue<ISettingsDescriptor>(SelectedSettingProperty)!;
        set => SetValue(SelectedSettingProperty, value);
    }
    
    public int SelectedSettingIndex
    {
        get => GetValue<int>(SelectedSettingIndexProperty);
        // Only subclasses set it; this class does not tie it to SelectedSetting.
        protected set => SetValue(SelectedSettingIndexProperty, value);
    }
    
    public ObservableCollection<ISettingsDescriptor> Settings { get; }
    
    
    /// <summary>
    /// Marks the server as Catel's model for the mapped properties; IEditableObject support is off,
    /// so Catel will not call its edit methods.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public IServer? Model
    {
        get => GetValue<IServer>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }
    
    protected ServerConfiguratorViewModel(IServer server, IServersProvider<IVideoServer> videoServersProvider,
        IViewModelFactory viewModelFactory, Services.IDialogService dialogService)
    {
        _videoServersProvider = videoServersProvider ?? throw new ArgumentNullException(nameof(videoServersProvider));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        
        // Model must be set here because every ViewModelToModel property reads from it.
        Model = server ?? throw new ArgumentNullException(nameof(server));
        ConnectCommand = new(ExecuteConnectCommand);
        ChangePasswordCommand = new(ExecuteChangePasswordCommand);
        CopyInvalidConfigurationContextCommand = new(ExecuteCopyInvalidConfigurationContextCommand);
        _lifetime = new CancellationTokenSource();
        Settings = new();
    }

    /// <summary>
    /// Returns void, so callers neither await it nor see its outcome; each successful command path
    /// ends here.
    /// </summary>
    protected abstract void ConnectAsync();

    /// <summary>
    /// Cancels through the shared token first, then disposes the source; base cancellation runs
    /// last.
    /// </summary>
    protected override Task<bool> CancelAsync()
    {
        _lifetime.Cancel();
        _lifetime.Dispose();
        return base.CancelAsync();
    }

    /// <summary>
    /// Stops the old descriptor before restarting the new one; a null on either side, as on first
    /// selection or clearing, skips that half.
    /// </summary>
    private static void OnSelectedSettingChanged(ServerConfiguratorViewModel sender, AdvancedPropertyChangedEventArgs args)
    {
        if (args.OldValue is ISettingsDescriptor oldSetting)
        {
            oldSetting.InvokeStopped();
        }
        if (args.NewValue is ISettingsDescriptor newSetting)
        {
            newSetting.InvokeRestarted();
        }
    }
    
    /// <summary>
    /// async void handler: only a string result counts as a new password; any other result leaves
    /// the credentials untouched.
    /// </summary>
    private async void ExecuteChangePasswordCommand()
    {
        var changePassword = _viewModelFactory.CreateViewModel<SetPasswordDialogViewModel>(null);
        var result = await _dialogService.ShowDialogAsync(changePassword, DialogHostId, _lifetime.Token) as string;
        if (result != null)
        {
            // Keeps the login, replaces the credentials object with one holding the new password,
            // then reconnects with it.
            string login = Model!.Credentials.Login;
            Model.Credentials = new(login, result);
            ConnectAsync();
        }
    }

    private async void ExecuteConnectCommand()
    {
        // Ctrl with an error context present asks for a junk setting before connecting; any other
        // case, including Ctrl with no context, connects directly.
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && InvalidConfigurationContext != null)
        {
            // Local copy so the object written after the await is the one that was present when
            // the prompt opened.
            var invalidConfigurationContext = InvalidConfigurationContext;
            var enterJunkSetting = _viewModelFactory.CreateViewModel<AskStringDialogViewModel>(null);
            enterJunkSetting.Caption = Localization.EnterJunkSettingCaption;
            var result = await _dialogService.ShowDialogAsync(enterJunkSetting, DialogHostId, _lifetime.Token) as string;
            // A null, non-string or empty answer drops the retry without connecting.
            if (result != null && !string.IsNullOrEmpty(result))
            {
                // Stored on the context object before reconnecting.
                invalidConfigurationContext.JunkSettingForTheNextTryToConnect = result;
                ConnectAsync();
            }
        }
        else
        {
            ConnectAsync();
        }
    }

    private void ExecuteCopyInvalidConfigurationContextCommand()
    {
        // No context means nothing is copied; otherwise its ToString text goes to the system
        // clipboard.
        if(InvalidConfigurationContext != null) 
            Clipboard.SetText(InvalidConfigurationContext.ToString());
    }
}
