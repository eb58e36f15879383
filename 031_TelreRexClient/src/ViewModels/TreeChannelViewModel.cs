using System;
using System.Collections.Generic;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A channel of the channel tree. Its channel object follows the channels provider (the
    /// presentation watcher sets it, and clears it when the channel goes); the marker stays.
    /// </summary>
    public class TreeChannelViewModel : TreeObjectViewModel, IChannelPresentation
    {
        private IServerChannel _channel;
        private bool _isAnalyzing;
        private bool _isAnalyticsSource;
        private IReadOnlyList<AnalyticsModule> _modules = Array.Empty<AnalyticsModule>();

        public TreeChannelViewModel(IServerChannel channel)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            Marker = channel.Marker;
        }

        public Marker Marker { get; }

        public IServerChannel Channel => _channel;

        public override string Name => _channel?.Name ?? string.Empty;

        /// <summary>
        /// The channel's number on its server; the tree sorts by it.
        /// </summary>
        public int ID => _channel?.ChannelID ?? 0;

        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set => SetProperty(ref _isAnalyzing, value);
        }

        public bool IsAnalyticsSource
        {
            get => _isAnalyticsSource;
            set => SetProperty(ref _isAnalyticsSource, value);
        }

        public IReadOnlyList<AnalyticsModule> Modules
        {
            get => _modules;
            set => SetProperty(ref _modules, value ?? Array.Empty<AnalyticsModule>());
        }

        public void SetChannel(IServerChannel channel)
        {
            if (!SetProperty(ref _channel, channel, nameof(Channel)))
                return;

            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(ID));
        }

        public bool IsMatch(IServerChannel channel)
        {
            return channel != null && channel.Marker == Marker;
        }
    }
}
