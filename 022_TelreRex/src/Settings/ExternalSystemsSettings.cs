/*
 * Holds a snapshot of two server options, the RTSP port and the web-interface disable switch, read
 * from TelreRexServerSettings and written back through the SettingsSnapshot base. The public
 * constructor reads only the options that the server version supports. Clone copies both values.
 * ApplyAsync compares the snapshot with the server's current settings and writes only the options
 * that differ. A nested Watcher relays PropertyChanged events from the server settings for just
 * these two properties, so callers can learn when the snapshot may be stale.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Settings
{
    /// <summary>
    /// Настройки взаимодействия с внешними системами.
    /// </summary>
    public sealed class ExternalSystemsSettings : SettingsSnapshot<ExternalSystemsSettings>,
                                                  IEquatable<ExternalSystemsSettings>
    {
        /// <summary>
        /// Номер RTSP порта, на котором запущен сервер.
        /// </summary>
        [UsedImplicitly]
        public int RtspPort { get; set; }

        /// <summary>
        /// Признак отключения веб-интерфейса доминирования.
        /// </summary>
        [UsedImplicitly]
        public bool DisableWebInterface { get; set; }

        /// <summary>
        /// Used only by Clone, to copy the values without consulting the server version.
        /// </summary>
        private ExternalSystemsSettings(int rtspPort, bool disableWebInterface)
        {
            RtspPort = rtspPort;
            DisableWebInterface = disableWebInterface;
        }

        /// <summary>
        /// Options that the given version does not support keep their defaults, port 0 and false.
        /// </summary>
        public ExternalSystemsSettings(
            TelreRexServerSettings serverSettings,
            DominationVersion version)
        {
            if (TelreRexServerFeatures.IsRtspPortSupported(version))
            {
                RtspPort = serverSettings.RtspPort;
            }

            if (TelreRexServerFeatures.IsDisableWebInterfaceSupported(version))
            {
                // The server stores the flag as an integer and only 1 maps to true, so a stored 0
                // or 2 both give false.
                DisableWebInterface = serverSettings.DisableWebInterface == 1;
            }
        }

        public ExternalSystemsSettings Clone()
        {
            return new ExternalSystemsSettings(RtspPort, DisableWebInterface);
        }

        public bool Equals(ExternalSystemsSettings other)
        {
            return other != null
                && RtspPort == other.RtspPort
                && DisableWebInterface == other.DisableWebInterface;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is ExternalSystemsSettings other && Equals(other);
        }

        internal override Task<ExternalSystemsSettings> ApplyAsync(TelreRexServer server,
                                                                   CancellationToken cancellationToken)
        {
            var currentValues = server.Settings;
            // The returned result is a copy of this snapshot, not of the server state, and it
            // completes synchronously through Task.FromResult.
            var newValues = Clone();

            if (TelreRexServerFeatures.IsRtspPortSupported(server.Version)
                && RtspPort != currentValues.RtspPort)
            {
                // A changed RTSP port needs the IntegrationApi feature. The throw comes before
                // either option is written, so a rejected port also leaves the web-interface
                // switch untouched.
                if (!server.Settings.ApiFeatures.HasFlag(DominationApiFeatures.IntegrationApi))
                {
                    throw new NotSupportedException();
                }

                SetValue(server,
                         "server.rtspport",
                         RtspPort);
            }

            if (TelreRexServerFeatures.IsDisableWebInterfaceSupported(server.Version)
                && DisableWebInterface != (currentValues.DisableWebInterface == 1))
            {
                SetValueExactly(server,
                                "server.disableWebInterface",
                                DisableWebInterface);
            }

            return Task.FromResult(newValues);
        }

        [UsedImplicitly]
        public static IPropertyWatcher CreateWatcher(TelreRexServer server)
        {
            return new Watcher(server);
        }

        private class Watcher : PropertyWatcherBase
        {
            private readonly TelreRexServer _server;

            public Watcher(TelreRexServer server)
            {
                _server = server;
                // Subscribes at once; Dispose must be called to detach this handler from the
                // server settings.
                server.Settings.PropertyChanged += SettingsOnPropertyChanged;
            }

            private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(TelreRexServerSettings.RtspPort)
                    || args.PropertyName == nameof(TelreRexServerSettings.DisableWebInterface))
                {
                    InvokePropertyChanged(sender, args);
                }
            }

            public override void Dispose()
            {
                _server.Settings.PropertyChanged -= SettingsOnPropertyChanged;

                base.Dispose();
            }
        }
    }
}
