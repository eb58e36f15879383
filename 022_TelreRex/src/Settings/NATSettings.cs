/*
 * Holds an editable copy of the server's NAT options (enable flag, address, RTSP and HTTP ports,
 * excluded subnets) and writes them back. ApplyAsync builds an old snapshot from the server's
 * current NAT properties and refuses server versions without NAT support. It then applies changes
 * in a fixed order: NAT is turned off first if anything changed while it was on, then address and
 * ports are written, then the enable flag is set to the new value, and last the excluded subnets
 * are written if the version supports them. The watcher forwards NAT property changes for those
 * five fields.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Settings
{
    public class NATSettings : SettingsSnapshot<NATSettings>, IEquatable<NATSettings>
    {
        public bool IsEnabled { get; set; }
        public string Address { get; set; }
        public int RtspPort { get; set; }
        public int HttpPort { get; set; }
        public string ExcludeSubnets { get; set; }


        public NATSettings(TelreRexServerSettings.NatProperties properties)
        {
            IsEnabled = properties.IsEnabled;
            Address = properties.Address;
            RtspPort = properties.RtspPort;
            HttpPort = properties.HttpPort;
            ExcludeSubnets = properties.ExcludeSubnets;
        }

        /// <summary>
        /// Used only by Clone, which fills every property through an initializer.
        /// </summary>
        private NATSettings()
        {
        }

        /// <summary>
        /// Strings are compared with ==, which is ordinal and treats null and empty as different.
        /// </summary>
        public bool Equals(NATSettings other)
        {
            return other != null
                   && IsEnabled == other.IsEnabled
                   && Address == other.Address
                   && RtspPort == other.RtspPort
                   && HttpPort == other.HttpPort
                   && ExcludeSubnets == other.ExcludeSubnets;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((NATSettings)obj);
        }

        /// <summary>
        /// Copies values only; the result keeps no link to server properties.
        /// </summary>
        public NATSettings Clone()
        {
            return new NATSettings
            {
                IsEnabled = IsEnabled,
                Address = Address,
                RtspPort = RtspPort,
                HttpPort = HttpPort,
                ExcludeSubnets = ExcludeSubnets
            };
        }


        internal override Task<NATSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            // Read fresh from the server on every call rather than kept from construction.
            var oldValue = new NATSettings(server.Settings.NAT);
            var newValue = Clone();

            // Checked before any write, so an unsupported version leaves the server unchanged.
            if (!TelreRexServerFeatures.IsNATSettingsSupported(server.Version))
                throw new NotSupportedException();

            // Есть изменения в настройка NAT.
            // Согласно новой политике, выполняем следующее:
            // 1. Если был предыдущий стейт Enabled == true, то выставляем enabled = 0 
            // 3. Применяем новые данные к nat
            // 4. Если Enabled = true, то мы включает NAT после изменений 

            // Пункт 1
            if (!newValue.Equals(oldValue))
            {
                // Any differing field, including ExcludeSubnets, turns NAT off first if it was on;
                // the enable key goes through SetValueExactly.
                if (oldValue.IsEnabled)
                {
                    // Marking the old snapshot disabled makes the later enable comparison differ,
                    // so NAT is switched back on after the writes whenever the new value is
                    // enabled.
                    oldValue.IsEnabled = false;
                    SetValueExactly(server, "server.nat.enable", false);
                }
            }

            // Пункт 3
            if (newValue.Address != oldValue.Address)
                SetValue(server, "server.nat.address", newValue.Address);

            if (newValue.RtspPort != oldValue.RtspPort)
                SetValue(server, "server.nat.rtsp_port", newValue.RtspPort);

            if (newValue.HttpPort != oldValue.HttpPort)
                SetValue(server, "server.nat.http_port", newValue.HttpPort);

            // пункт 4
            if (newValue.IsEnabled != oldValue.IsEnabled)
                SetValueExactly(server, "server.nat.enable", newValue.IsEnabled);

            // Excluded subnets are written after the enable step and only on versions that support
            // them; on other versions they are never written but still count in the equality check
            // above.
            if (TelreRexServerFeatures.IsExcludeSubnetsSupported(server.Version))
            {
                if (newValue.ExcludeSubnets != oldValue.ExcludeSubnets)
                    SetValue(server, "server.nat.excludeSubnets", newValue.ExcludeSubnets);
            }

            // Returns the clone so the caller gets the applied values as a separate snapshot.
            return Task.FromResult(newValue);
        }

        public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);


        private sealed class Watcher : PropertyWatcherBase
        {
            private readonly TelreRexServer _server;

            public Watcher(TelreRexServer server)
            {
                // Dispose reaches the NAT object again through _server, so the handler detaches
                // only if that is the same object it was attached to here.
                _server = server;
                server.Settings.NAT.PropertyChanged += NatOnPropertyChanged;
            }

            private void NatOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                if (args.PropertyName is nameof(TelreRexServerSettings.NatProperties.IsEnabled)
                                      or nameof(TelreRexServerSettings.NatProperties.Address)
                                      or nameof(TelreRexServerSettings.NatProperties.RtspPort)
                                      or nameof(TelreRexServerSettings.NatProperties.HttpPort)
                                      or nameof(TelreRexServerSettings.NatProperties.ExcludeSubnets))
                    InvokePropertyChanged(sender, args);
            }

            public override void Dispose()
            {
                _server.Settings.NAT.PropertyChanged -= NatOnPropertyChanged;
                base.Dispose();
            }
        }
    }
}
