/*
 * Holds the HTTP digest port as a snapshot of TelreRexServerSettings and writes it back to the
 * server when it changes. A port of 0 is treated as the default 7004, both when it is read from
 * the server on construction and when it is set on the snapshot before apply. ApplyAsync returns
 * the normalized copy and writes the port setting. Unless SuppressReconnection is set, it also
 * writes false to server.eth0. The nested Watcher relays changes of HttpDigestPort only.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Settings
{
    public sealed class IntegrationDigestSettings : SettingsSnapshot<IntegrationDigestSettings>,
                                                    IEquatable<IntegrationDigestSettings>
    {
        private const int DefaultHttpDigestPort = 7004;
        public int HttpDigestPort { get; set; }

        private IntegrationDigestSettings(int httpDigestPort)
        {
            HttpDigestPort = httpDigestPort;
        }

        public IntegrationDigestSettings(TelreRexServerSettings properties)
        {
            // A server value of 0 becomes 7004, so a snapshot built here never holds 0.
            HttpDigestPort = properties.HttpDigestPort != 0
                                 ? properties.HttpDigestPort
                                 : DefaultHttpDigestPort;
        }

        public IntegrationDigestSettings Clone()
        {
            return new IntegrationDigestSettings(HttpDigestPort);
        }

        internal override Task<IntegrationDigestSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            var currentValues = server.Settings;
            var newValues = Clone();

            // Thrown after cloning but before any write, so an unsupported version changes nothing
            // on the server.
            if (!TelreRexServerFeatures.IsIntegrationSettingsSupported(server.Version))
            {
                throw new NotSupportedException();
            }

            // Only the copy is normalized; this snapshot keeps its 0. Example: a snapshot of 0
            // against a server value of 7004 gives no write, while a snapshot of 0 against 8000
            // writes 7004.
            if (newValues.HttpDigestPort == 0)
            {
                newValues.HttpDigestPort = DefaultHttpDigestPort;
            }

            if (newValues.HttpDigestPort != currentValues.HttpDigestPort)
            {
                SetValue(server,
                         "server.httpdigestport",
                         newValues.HttpDigestPort);

                // server.eth0 is written only when the port was actually sent, and it is skipped
                // when SuppressReconnection is set.
                if (!SuppressReconnection)
                {
                    SetValueExactly(server,
                                    "server.eth0",
                                    false);
                }
            }

            return Task.FromResult(newValues);
        }

        public bool Equals(IntegrationDigestSettings other)
        {
            return other != null
                && HttpDigestPort == other.HttpDigestPort;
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

            return obj is IntegrationDigestSettings other && Equals(other);
        }

        public static IPropertyWatcher CreateWatcher(TelreRexServer server)
        {
            return new Watcher(server);
        }

        private sealed class Watcher : PropertyWatcherBase
        {
            private readonly TelreRexServer _server;

            public Watcher(TelreRexServer server)
            {
                _server = server;
                // Subscribed here and detached only in Dispose.
                server.Settings.PropertyChanged += SettingsOnPropertyChanged;
            }

            private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(TelreRexServerSettings.HttpDigestPort))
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
