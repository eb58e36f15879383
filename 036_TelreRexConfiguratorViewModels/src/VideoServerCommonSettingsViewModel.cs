using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The common settings page of a video server (its name, ports, time and the other common
/// settings), with the server's restart.
/// </summary>
public class VideoServerCommonSettingsViewModel : SettingsPageViewModel<ICommonSettings>
{
    public Command RestartCommand { get; }

    public VideoServerCommonSettingsViewModel(VideoServerCommonSettingsDescriptor descriptor, ITraceSystem traceSystem)
        : base(descriptor.Create, traceSystem)
    {
        RestartCommand = new Command(descriptor.Restart);
    }
}
