using System.ComponentModel;
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.SDK
{
    /// <summary>
    /// The disks of a server as its disk watcher polls them.
    /// </summary>
    public interface IDisksInfo : INotifyPropertyChanged, IDisposable
    {
        bool CanHotSwap { get; }
        DisksSummary Summary { get; }
        ReadOnlySyncObservableCollection<DiskInfo> Disks { get; }
        Task ResetTimerAsync();
    }
}
