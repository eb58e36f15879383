using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The common settings of several video servers edited at once.
/// </summary>
public class ManyServersCommonSettingsViewModel(ManyServersCommonSettingsDescriptor descriptor, ITraceSystem traceSystem)
    : SettingsPageViewModel<IServersCommonSettings>(descriptor.Create, traceSystem);
