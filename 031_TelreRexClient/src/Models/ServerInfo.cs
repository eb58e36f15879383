using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// One row of the server list: a saved or discovered server by its marker, whether it is
    /// switched on, its connection state and its errors. Scheme and Host come from the marker.
    /// </summary>
    public class ServerInfo : NotifyObject
    {
        private string _name;
        private string _uuid;
        private bool _isEnabled;
        private ServerState _serverState = ServerState.Offline;
        private IReadOnlyList<IErrorDescriptor> _errors = Array.Empty<IErrorDescriptor>();

        public ServerInfo(Marker marker)
        {
            Marker = marker ?? throw new ArgumentNullException(nameof(marker));
        }

        public Marker Marker { get; }

        public string Scheme => Marker.ServerType ?? string.Empty;

        public string Host => Marker.Host ?? string.Empty;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Uuid
        {
            get => _uuid;
            set => SetProperty(ref _uuid, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public ServerState ServerState
        {
            get => _serverState;
            set => SetProperty(ref _serverState, value);
        }

        public IReadOnlyList<IErrorDescriptor> Errors
        {
            get => _errors;
            set => SetProperty(ref _errors, value ?? Array.Empty<IErrorDescriptor>());
        }

        /// <summary>
        /// The same server as one found by discovery: same marker and, when both have one, same
        /// Uuid.
        /// </summary>
        public bool IsExactMatch(DiscoveredServer discoveredServer)
        {
            return discoveredServer != null
                   && Marker == discoveredServer.Marker
                   && (string.IsNullOrEmpty(Uuid) || string.IsNullOrEmpty(discoveredServer.Uuid) || Uuid == discoveredServer.Uuid);
        }

        public override string ToString() => string.IsNullOrEmpty(Name) ? Marker.ToString() : $"{Name} ({Marker})";
    }
}
