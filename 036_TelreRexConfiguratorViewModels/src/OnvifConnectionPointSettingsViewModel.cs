using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits where a channel, or several channels at once, reach their ONVIF camera: address, ports and
/// credentials. The settings are made when the view model is and released when it closes.
/// </summary>
public class OnvifConnectionPointSettingsViewModel : ViewModelBase
{
    public class ConstructorArgs
    {
        public Func<IOnvifConnectionPointSettings> CreateSettings { get; }

        public ISnackbarMessageQueue MessageQueue { get; }

        public ITraceSystem TraceSystem { get; }

        /// <summary>
        /// Finds a camera for the address; null where the page offers no discovery.
        /// </summary>
        public Command? DiscoveryOnvifCamerasCommand { get; }

        public ConstructorArgs(Func<IOnvifConnectionPointSettings> createSettings, ISnackbarMessageQueue messageQueue, ITraceSystem traceSystem,
            Command discoveryOnvifCamerasCommand)
        {
            CreateSettings = createSettings ?? throw new ArgumentNullException(nameof(createSettings));
            MessageQueue = messageQueue;
            TraceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
            DiscoveryOnvifCamerasCommand = discoveryOnvifCamerasCommand;
        }

        /// <summary>
        /// The page of several channels, which offers no discovery.
        /// </summary>
        public ConstructorArgs(Func<IOnvifConnectionPointSettings> createSettings, ISnackbarMessageQueue messageQueue, ITraceSystem traceSystem,
            ICameraModelDescriptionsService descriptionsService)
            : this(createSettings, messageQueue, traceSystem, (Command)null)
        {
        }
    }

    public static readonly PropertyData ModelProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, IOnvifConnectionPointSettings>(x => x.Model);
    public static readonly PropertyData IPProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, string>(x => x.IP);
    public static readonly PropertyData PortProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, int?>(x => x.Port);
    public static readonly PropertyData PortOnvifProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, int?>(x => x.PortOnvif);
    public static readonly PropertyData LoginProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, string>(x => x.Login);
    public static readonly PropertyData PasswordProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, string>(x => x.Password);
    public static readonly PropertyData AreIPsTheSameProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, bool>(x => x.AreIPsTheSame);
    public static readonly PropertyData ArePortsOnvifTheSameProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, bool>(x => x.ArePortsOnvifTheSame);
    public static readonly PropertyData AreLoginsTheSameProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, bool>(x => x.AreLoginsTheSame);
    public static readonly PropertyData ArePasswordsTheSameProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, bool>(x => x.ArePasswordsTheSame);
    public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, bool>(x => x.HasUnsavedChanges);
    public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<OnvifConnectionPointSettingsViewModel, bool>(x => x.HasExternalChanges);

    private readonly ITraceSystem _traceSystem;

    [Model(SupportIEditableObject = false)]
    public IOnvifConnectionPointSettings Model
    {
        get => GetValue<IOnvifConnectionPointSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel]
    public string IP
    {
        get => GetValue<string>(IPProperty);
        set => SetValue(IPProperty, value);
    }

    [ViewModelToModel]
    public int? Port
    {
        get => GetValue<int?>(PortProperty);
        set => SetValue(PortProperty, value);
    }

    [ViewModelToModel]
    public int? PortOnvif
    {
        get => GetValue<int?>(PortOnvifProperty);
        set => SetValue(PortOnvifProperty, value);
    }

    [ViewModelToModel]
    public string Login
    {
        get => GetValue<string>(LoginProperty);
        set => SetValue(LoginProperty, value);
    }

    [ViewModelToModel]
    public string Password
    {
        get => GetValue<string>(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool AreIPsTheSame => GetValue<bool>(AreIPsTheSameProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool ArePortsOnvifTheSame => GetValue<bool>(ArePortsOnvifTheSameProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool AreLoginsTheSame => GetValue<bool>(AreLoginsTheSameProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool ArePasswordsTheSame => GetValue<bool>(ArePasswordsTheSameProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasExternalChanges => GetValue<bool>(HasExternalChangesProperty);

    public Command? DiscoveryOnvifCamerasCommand { get; }

    public OnvifConnectionPointSettingsViewModel(ConstructorArgs args)
    {
        _traceSystem = args.TraceSystem;
        DiscoveryOnvifCamerasCommand = args.DiscoveryOnvifCamerasCommand;
        Model = args.CreateSettings();
    }

    protected override Task CloseAsync()
    {
        Model?.Dispose();
        return base.CloseAsync();
    }

    /// <summary>
    /// Saves the changes; a failure or cancellation reaches the caller, which reports it.
    /// </summary>
    public Task ExecuteApplySettingAsync(CancellationToken cancellationToken) => Model.SaveAsync(_traceSystem.Trace, cancellationToken);

    public Task RefreshChannelPasswordAsync(CancellationToken cancellationToken) => Model.RefreshChannelPasswordAsync(cancellationToken);

    /// <summary>
    /// Bindings read every value again, as after settings pasted into the model.
    /// </summary>
    public void RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);
}
