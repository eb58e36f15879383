using System.ComponentModel;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The recording modes of several channels, set on all of them at once.
/// </summary>
public class ManyChannelsWorkingModeSettingsDescriptor : SettingsDescriptorBase, IChannelWorkingModeSettingsDescriptor
{
    private readonly IReadOnlyList<VideoChannel> _channels;

    public ManyChannelsWorkingModeSettingsDescriptor(IReadOnlyList<VideoChannel> channels)
    {
        _channels = channels ?? throw new ArgumentNullException(nameof(channels));
    }

    public IChannelWorkingMode CreateChannelRecordingSettings()
    {
        return new ManyChannelsWorkingModeSettings(_channels);
    }

    /// <summary>
    /// The channels may stand on several servers: a change of the time zones of any of them is
    /// reported.
    /// </summary>
    public IPropertyWatcher CreateTimeZonesSettingsWatcher()
    {
        return new WatchersGroup(_channels.Select(channel => channel.Server).Distinct()
            .Select(server => server.CreateTimeZonesSettingsWatcher()).ToArray());
    }

    private sealed class WatchersGroup : IPropertyWatcher
    {
        private readonly IReadOnlyList<IPropertyWatcher> _watchers;

        public event PropertyChangedEventHandler? PropertyChanged;

        public WatchersGroup(IReadOnlyList<IPropertyWatcher> watchers)
        {
            _watchers = watchers;
            foreach (var watcher in _watchers)
                watcher.PropertyChanged += OnWatcherPropertyChanged;
        }

        private void OnWatcherPropertyChanged(object? sender, PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);

        public IDisposable IgnoreChanges()
        {
            var tokens = _watchers.Select(watcher => watcher.IgnoreChanges()).ToArray();
            return new TelreRex.Common.DisposableToken<IDisposable[]>(tokens, null, token => Array.ForEach(token.Instance, t => t.Dispose()));
        }

        public void Dispose()
        {
            foreach (var watcher in _watchers)
            {
                watcher.PropertyChanged -= OnWatcherPropertyChanged;
                watcher.Dispose();
            }
        }
    }
}
