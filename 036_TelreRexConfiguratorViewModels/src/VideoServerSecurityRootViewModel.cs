using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The security page of a video server: its users and its security policy as two tabs. As a shortcut
/// node it opens the tab whose descriptor has the type that the shortcut gives.
/// </summary>
public class VideoServerSecurityRootViewModel : ViewModelBase, IShortcutNode
{
    public static readonly PropertyData SelectedSettingProperty = RegisterProperty<VideoServerSecurityRootViewModel, ISettingsDescriptor?>(x => x.SelectedSetting,
        default(ISettingsDescriptor), OnSelectedSettingChanged);

    private readonly IShortcutService _shortcutService;

    public ObservableCollection<ISettingsDescriptor> Settings { get; }

    public ISettingsDescriptor? SelectedSetting
    {
        get => GetValue<ISettingsDescriptor?>(SelectedSettingProperty);
        set => SetValue(SelectedSettingProperty, value);
    }

    public bool IsRootHasDefaultPassword { get; }

    public VideoServerSecurityRootViewModel(ServerSecurityRootConfigurationsDescriptor descriptor, IShortcutService shortcutService)
    {
        ArgumentNullException.ThrowIfNull(descriptor);
        _shortcutService = shortcutService ?? throw new ArgumentNullException(nameof(shortcutService));
        IsRootHasDefaultPassword = descriptor.IsRootHasDefaultPassword;
        Settings =
        [
            new VideoServerUsersListDescriptor(descriptor.Server),
            new VideoServerSecuritySettingsDescriptor(descriptor.Server),
        ];
        SelectedSetting = Settings[0];
    }

    protected override Task InitializeAsync()
    {
        _shortcutService.Register(this);
        return base.InitializeAsync();
    }

    protected override Task CloseAsync()
    {
        _shortcutService.Unregister(this);
        return base.CloseAsync();
    }

    /// <summary>
    /// Shortcut data is the type of a tab's descriptor; false when no tab has it.
    /// </summary>
    public bool SelectShortcut(object? shortcutData = null)
    {
        var setting = shortcutData is Type type ? Settings.FirstOrDefault(type.IsInstanceOfType) : null;
        if (setting is null)
            return false;
        SelectedSetting = setting;
        return true;
    }

    /// <summary>
    /// As on the server's page: the tab left is stopped, the tab entered restarted.
    /// </summary>
    private static void OnSelectedSettingChanged(VideoServerSecurityRootViewModel sender, AdvancedPropertyChangedEventArgs args)
    {
        (args.OldValue as ISettingsDescriptor)?.InvokeStopped();
        (args.NewValue as ISettingsDescriptor)?.InvokeRestarted();
    }
}
