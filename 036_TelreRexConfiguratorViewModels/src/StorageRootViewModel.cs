/*
 * Hosts the storage settings pages for one video server by building three descriptors that share
 * the server and relaying lifecycle events to them. Changing the selection stops the previously
 * selected descriptor and restarts the new one. The storage descriptor's own Restarted and Stopped
 * events are forwarded only to the page currently selected. Closing detaches those handlers.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

public class StorageRootViewModel : ViewModelBase
{
    public static readonly PropertyData SelectedSettingProperty = RegisterProperty<StorageRootViewModel, ISettingsDescriptor>(x => x.SelectedSetting, (ISettingsDescriptor?)null, OnSelectedSettingChanged, true, true);
    
    private readonly StorageDescriptor _descriptor;

    public ISettingsDescriptor? SelectedSetting
    {
        get => GetValue<ISettingsDescriptor>(SelectedSettingProperty);
        set => SetValue(SelectedSettingProperty, value);
    }
    
    /// <summary>
    /// Built once in the fixed order common settings, disks info, long-term storage.
    /// </summary>
    public ISettingsDescriptor[] Settings { get; }

    public StorageRootViewModel(StorageDescriptor descriptor)
    {
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _descriptor.Restarted += DescriptorOnRestarted;
        _descriptor.Stopped += DescriptorOnStopped;

        VideoServer server = _descriptor.Server;
        Settings =
        [
            new CommonStorageSettingsDescriptor(server),
            new DisksInfoDescriptor(server),
            new LongTermStorageConfigDescriptor(server)
        ];
    }

    protected override Task CloseAsync()
    {    
        _descriptor.Restarted -= DescriptorOnRestarted;
        _descriptor.Stopped -= DescriptorOnStopped;
        return base.CloseAsync();
    }

    /// <summary>
    /// A null side is skipped, so the first selection only restarts the new page and clearing the
    /// selection only stops the old one.
    /// </summary>
    private static void OnSelectedSettingChanged(StorageRootViewModel sender, AdvancedPropertyChangedEventArgs args)
    {
        if (args.OldValue is ISettingsDescriptor oldDescriptor)
            oldDescriptor.InvokeStopped();
        if (args.NewValue is ISettingsDescriptor newDescriptor)
            newDescriptor.InvokeRestarted();
    }

    private void DescriptorOnStopped(object? sender, EventArgs e)
        => SelectedSetting?.InvokeStopped();

    private void DescriptorOnRestarted(object? sender, EventArgs e) 
        => SelectedSetting?.InvokeRestarted();
}
