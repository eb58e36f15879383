/*
 * Adds two factories to the settings descriptor's restart and stop events: a channel working mode
 * and a time-zone settings watcher.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels;

public interface IChannelWorkingModeSettingsDescriptor : ISettingsDescriptor
{
    IChannelWorkingMode CreateChannelRecordingSettings();
    IPropertyWatcher CreateTimeZonesSettingsWatcher();
}
