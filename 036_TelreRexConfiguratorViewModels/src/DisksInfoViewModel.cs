using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The disks page of a video server: the state of each disk, the summary and the warnings; where
/// the server can swap disks while running, a disk is switched off before it is taken out and on
/// again after.
/// </summary>
public class DisksInfoViewModel : ViewModelBase
{
    private readonly DisksInfoDescriptor _descriptor;

    public IDisksInfo DisksInfo => _descriptor.Server.DiskStates;

    public ReadOnlySyncObservableCollection<string> Warnings => _descriptor.Warnings;

    public Command<int> EnableDiskCommand { get; }

    public Command<int> DisableDiskCommand { get; }

    public TaskCommand RefreshCommand { get; }

    public DisksInfoViewModel(DisksInfoDescriptor descriptor)
    {
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        EnableDiskCommand = new Command<int>(index => _descriptor.Server.GetHotSwapService().Enable(index), _ => DisksInfo.CanHotSwap);
        DisableDiskCommand = new Command<int>(index => _descriptor.Server.GetHotSwapService().Disable(index), _ => DisksInfo.CanHotSwap);
        RefreshCommand = new TaskCommand(() => DisksInfo.ResetTimerAsync());
    }
}
