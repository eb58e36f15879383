/*
 * Shows two child settings descriptors, for events and macros, built on the parent descriptor's
 * server. Whichever child is selected follows the parent's lifecycle: parent Restarted and Stopped
 * events are passed on to it. Changing the selection stops the old child and restarts the new one.
 * Event subscriptions made in the constructor are removed in CloseAsync.
 */
using TelreRex.Configurator.SDK;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

public class ServerAutomationRootViewModel: ViewModelBase
{
    /// <summary>
    /// The default is null, so no child is active until one is selected.
    /// </summary>
    public static readonly PropertyData SelectedSettingProperty = RegisterProperty<ServerAutomationRootViewModel, ISettingsDescriptor?>(x => x.SelectedSetting,
        null, OnSelectedSettingChanged, true, true);

    private readonly ServerAutomationConfigurationsDescriptor _descriptor;

    public ISettingsDescriptor? SelectedSetting
    {
        get => GetValue<ISettingsDescriptor?>(SelectedSettingProperty);
        set => SetValue(SelectedSettingProperty, value);
    }

    public ISettingsDescriptor[] Settings { get; }

    public ServerAutomationRootViewModel(ServerAutomationConfigurationsDescriptor descriptor)
    {
        // A null descriptor throws before any subscription is made.
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _descriptor.Restarted += DescriptorOnRestarted;
        _descriptor.Stopped += DescriptorOnStopped;

        var server = _descriptor.Server;
        Settings =
        [
            new ServerEventsConfigurationsDescriptor(server),
            new ServerMacrosConfigurationsDescriptor(server)
        ];
    }

    protected override Task CloseAsync()
    {
        _descriptor.Restarted -= DescriptorOnRestarted;
        _descriptor.Stopped -= DescriptorOnStopped;
        return base.CloseAsync();
    }

    /// <summary>
    /// Switching from events to macros stops the events descriptor, then restarts the macros one.
    /// Clearing the selection to null only stops the old one.
    /// </summary>
    private static void OnSelectedSettingChanged(ServerAutomationRootViewModel sender, AdvancedPropertyChangedEventArgs args)
    {
        if (args.OldValue is ISettingsDescriptor oldSettings) oldSettings.InvokeStopped();
        if (args.NewValue is ISettingsDescriptor newSettings) newSettings.InvokeRestarted();
    }

    private void DescriptorOnStopped(object? sender, EventArgs e)
    {
        // Does nothing when no setting is selected.
        SelectedSetting?.InvokeStopped();
    }

    private void DescriptorOnRestarted(object? sender, EventArgs e)
    {
        SelectedSetting?.InvokeRestarted();
    }
}
