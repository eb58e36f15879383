using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The security policy of a video server: the permissions of each user on the server and on each
/// channel. Apply writes them to the server, refresh reads them again. As a shortcut node it selects
/// the channel whose id the shortcut gives.
/// </summary>
public class VideoServerSecuritySettingsViewModel : ViewModelBase, IShortcutNode
{
    public static readonly PropertyData ModelProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, ISecuritySettings>(x => x.Model);
    public static readonly PropertyData UsersProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, IReadOnlyList<UserPermissionsMap>>(x => x.Users);
    public static readonly PropertyData ChannelsProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, IReadOnlyList<ChannelPermissionsMap>>(x => x.Channels);
    public static readonly PropertyData ServerAccessProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, ServerAccessSettings>(x => x.ServerAccess);
    public static readonly PropertyData MaxUserAccessLevelProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, AccessLevel>(x => x.MaxUserAccessLevel);
    public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, bool>(x => x.HasUnsavedChanges);
    public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, bool>(x => x.HasExternalChanges);
    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<VideoServerSecuritySettingsViewModel, ChannelPermissionsMap?>(x => x.SelectedChannel);

    private readonly VideoServerSecuritySettingsDescriptor _descriptor;
    private readonly IShortcutService _shortcutService;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    [Model(SupportIEditableObject = false)]
    public ISecuritySettings Model
    {
        get => GetValue<ISecuritySettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public IReadOnlyList<UserPermissionsMap> Users => GetValue<IReadOnlyList<UserPermissionsMap>>(UsersProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public IReadOnlyList<ChannelPermissionsMap> Channels => GetValue<IReadOnlyList<ChannelPermissionsMap>>(ChannelsProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ServerAccessSettings ServerAccess => GetValue<ServerAccessSettings>(ServerAccessProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public AccessLevel MaxUserAccessLevel => GetValue<AccessLevel>(MaxUserAccessLevelProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasExternalChanges => GetValue<bool>(HasExternalChangesProperty);

    public ChannelPermissionsMap? SelectedChannel
    {
        get => GetValue<ChannelPermissionsMap?>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public TaskCommand ApplySettingsCommand { get; }

    public Command RefreshSettingsCommand { get; }

    public VideoServerSecuritySettingsViewModel(VideoServerSecuritySettingsDescriptor descriptor, IShortcutService shortcutService, ITraceSystem traceSystem)
    {
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _shortcutService = shortcutService ?? throw new ArgumentNullException(nameof(shortcutService));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        Model = _descriptor.Create();
        ApplySettingsCommand = new TaskCommand(ExecuteApplySettingsAsync, () => HasUnsavedChanges);
        RefreshSettingsCommand = new Command(ExecuteRefresh);
    }

    protected override Task InitializeAsync()
    {
        _shortcutService.Register(this);
        return base.InitializeAsync();
    }

    protected override Task CloseAsync()
    {
        _shortcutService.Unregister(this);
        _lifetime.Cancel();
        Model.Dispose();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }

    /// <summary>
    /// Shortcut data is a channel id; false when the policy holds no such channel.
    /// </summary>
    public bool SelectShortcut(object? shortcutData = null)
    {
        var channel = shortcutData is int channelId ? Channels.FirstOrDefault(item => item.Access.ChannelID == channelId) : null;
        if (channel is null)
            return false;
        SelectedChannel = channel;
        return true;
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
        SelectedChannel = null;
        Model = _descriptor.Create();
        old.Dispose();
    }
}
