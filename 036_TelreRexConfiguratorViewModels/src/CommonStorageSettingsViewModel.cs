using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The storage settings page of a video server, archive encryption among them.
/// </summary>
public class CommonStorageSettingsViewModel(CommonStorageSettingsDescriptor descriptor, ITraceSystem traceSystem)
    : SettingsPageViewModel<IStorageCommonSettings>(descriptor.CreateCommonStorageSettings, traceSystem);
