/*
 * Models the server's external integration options: per-adapter HTTP ports and auth types for two
 * network adapters, plus an integration user name. The public IntegrationSettings constructor
 * builds exactly two IntegrationAdapterSettings from TelreRexServerSettings, and the second
 * adapter counts as enabled only when IP4 is non-empty. ApplyAsync deep-clones the snapshot,
 * forces disabled adapters to port 0 with Digest auth, and writes each setting that differs from
 * the server. It then writes false to either server.eth0 or server.eth3, depending on which
 * adapter changed. The returned copy carries the forced values, and the nested Watcher relays
 * changes of the underlying server properties, including IP4.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex.Settings
{
    /// <summary>
    /// Id and IsEnabled are fixed at construction. Port and auth type stay settable so ApplyAsync
    /// can overwrite them on a disabled adapter.
    /// </summary>
    public sealed class IntegrationAdapterSettings : IEquatable<IntegrationAdapterSettings>
    {
        /// <summary>
        /// Идентификатор сетевого адаптера.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Признак включенности сетевого адаптера.
        /// </summary>
        public bool IsEnabled { get; }
        
        /// <summary>
        /// Порт для внешней интеграции.
        /// </summary>
        public int HttpIviPort { get; set; }
        
        /// <summary>
        /// Тип авторизации для внешней интеграции.
        /// </summary>
        public AuthType HttpIviPortAuth { get; set; }

        public IntegrationAdapterSettings(int id, bool isEnabled, int httpIviPort, AuthType httpIviPortAuth)
        {
            Id              = id;
            IsEnabled       = isEnabled;
            HttpIviPort     = httpIviPort;
            HttpIviPortAuth = httpIviPortAuth;
        }

        public IntegrationAdapterSettings Clone()
        {
            return new IntegrationAdapterSettings(Id, IsEnabled, HttpIviPort, HttpIviPortAuth);
        }

        /// <summary>
        /// Equality compares only port and auth type. Two adapters with a different Id or IsEnabled
        /// are still equal when those two match, and IntegrationSettings.Equals relies on this
        /// through SequenceEqual.
        /// </summary>
        public bool Equals(IntegrationAdapterSettings other)
        {
            return other != null && HttpIviPort == other.HttpIviPort && HttpIviPortAuth == other.HttpIviPortAuth;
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

            return obj is IntegrationAdapterSettings other && Equals(other);
        }
    }
    
    /// <summary>
    /// Настройки внешней интеграции.
    /// </summary>
    public class IntegrationSettings : SettingsSnapshot<IntegrationSettings>,
                                       IEquatable<IntegrationSettings>
    {
        /// <summary>
        /// Адаптеры.
        /// </summary>
        private IReadOnlyList<IntegrationAdapterSettings> Adapters { get; }

        /// <summary>
        /// Первичный адаптер.
        /// </summary>
        [UsedImplicitly]
        public IntegrationAdapterSettings PrimaryAdapter => Adapters[0];
        
        /// <summary>
        /// Второй адаптер, на котором работает внешняя интеграция.
        /// </summary>
        [UsedImplicitly]
        public IntegrationAdapterSettings ClientsSecondAdapter => Adapters[1];

        /// <summary>
        /// Имя внешней интеграции.
        /// </summary>
        [UsedImplicitly]
        public string IviUserName { get; set; }

        /// <summary>
        /// Used by Clone; it takes the adapter list as given, so the caller supplies the copies.
        /// </summary>
        private IntegrationSettings(
            IReadOnlyList<IntegrationAdapterSettings> adapters, 
            string iviUserName)
        {
            Adapters       = adapters;
            IviUserName    = iviUserName;
        }

        public IntegrationSettings(TelreRexServerSettings properties, DominationVersion version)
        {
            // There are always two adapters, so PrimaryAdapter and ClientsSecondAdapter read index
            // 0 and 1 without checks. Auth values are cast straight from the server's integers to
            // AuthType.
            Adapters = new[]
                       {
                           new IntegrationAdapterSettings(0, isEnabled: true, properties.HttpIviPort,
                                                          (AuthType)properties.HttpIviPortAuth),
                           new IntegrationAdapterSettings(1, !string.IsNullOrEmpty(properties.IP4),
                                                          properties.HttpIviPort1,
                                                          (AuthType)properties.HttpIviPortAuth1)
                       };

            // On versions without NAT settings, IviUserName stays null.
            if (TelreRexServerFeatures.IsNATSettingsSupported(version))
            {
                IviUserName = properties.Iviusername;
            }
        }

        public IntegrationSettings Clone()
        {
            // Each adapter is copied so that ApplyAsync can change the copies' ports and auth
            // types without touching this snapshot.
            return new IntegrationSettings(Adapters.Select(a => a.Clone()).ToArray(), IviUserName);
        }

        internal override Task<IntegrationSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            var currentValues = server.Settings;
            var newValues = Clone();

            // Checked after cloning but before any write, so a server without the
            // IntegrationMoscow feature gets no changes.
            if (!server.Settings.ApiFeatures.HasFlag(DominationApiFeatures.IntegrationMoscow))
            {
                throw new NotSupportedException();
            }

            // Local helper that captures server. It compares one adapter of the copy with the
            // server's current port and auth values, writes each value that differs under its
            // setting key, and returns true if at least one write happened.
            bool SetAdapterNewValues(IntegrationAdapterSettings actual, int httpIviPort, 
                string httpIviPortSetting, int httpIviPortAuth, string httpIviPortAuthSetting)
            {
                bool result = false;
                
                // A disabled adapter is forced to port 0 and Digest auth, whatever the snapshot
                // held. Example: adapter 1 with an empty IP4 and a server httpiviport1 of 8080
                // leads to writing 0 to server.httpiviport1.
                if (!actual.IsEnabled)
                {
                    actual.HttpIviPort = 0;
                    actual.HttpIviPortAuth = AuthType.Digest;
                }

                if (actual.HttpIviPort != httpIviPort)
                {
                    SetValue(server, httpIviPortSetting, actual.HttpIviPort);
                    result = true;
                }

                // Compared as integers because the server keeps the auth type as an int.
                if ((int)actual.HttpIviPortAuth != httpIviPortAuth)
                {
                    SetValue(server, httpIviPortAuthSetting, (int)actual.HttpIviPortAuth);
                    result = true;
                }

                return result;
            }

            // Both adapters are always processed; only the eth flag write below depends on the
            // results.
            var adapterChanged = SetAdapterNewValues(newValues.Adapters[0], currentValues.HttpIviPort, 
                                                     "server.httpiviport", currentValues.HttpIviPortAuth, 
                                                     "server.httpiviportauth");
            var adapter2Changed = SetAdapterNewValues(newValues.Adapters[1], currentValues.HttpIviPort1, 
                                                     "server.httpiviport1", currentValues.HttpIviPortAuth1, 
                                                     "server.httpiviportauth1");

            // Предыдущее поведение сохранено. Это приведет к проблемам при изменение настроек на 2-ом адаптере,
            // т.к. в таком случае сервер будет перезапущен на 1-ом и отправит свои настройки, 
            // которые перезапишут наши за время проверки статуса перезагрузки аппарата
            if (adapterChanged)
            {
                // Only one flag is written: eth0 when the first adapter changed, even if the
                // second changed too, otherwise eth3 when only the second changed.
                SetValueExactly(server, "server.eth0", false);
            }
            else if (adapter2Changed)
            {
                SetValueExactly(server, "server.eth3", false);
            }

            // The name is compared as held but sent after ReencodeFromUtf8, and nothing is written
            // on versions without NAT settings.
            if (TelreRexServerFeatures.IsNATSettingsSupported(server.Version)
                && newValues.IviUserName != currentValues.Iviusername)
            {
                SetValue(server,
                         "server.iviusername",
                         TelreRexEncoding.ReencodeFromUtf8(newValues.IviUserName));
            }

            // Completes synchronously; the result holds the forced values for disabled adapters.
            return Task.FromResult(newValues);
        }

        public bool Equals(IntegrationSettings other)
        {
            // SequenceEqual pairs adapters by position and uses the adapter equality, so
            // differences in IsEnabled are not seen.
            return other != null
                && Adapters.SequenceEqual(other.Adapters)
                && IviUserName == other.IviUserName;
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

            return obj is IntegrationSettings other && Equals(other);
        }

        [UsedImplicitly]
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
                // The handler stays attached until Dispose.
                server.Settings.PropertyChanged += SettingsOnPropertyChanged;
            }

            private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                // IP4 is watched because it decides whether adapter 1 is enabled.
                if (args.PropertyName == nameof(TelreRexServerSettings.HttpIviPort)
                    || args.PropertyName == nameof(TelreRexServerSettings.HttpIviPort1)
                    || args.PropertyName == nameof(TelreRexServerSettings.HttpIviPortAuth)
                    || args.PropertyName == nameof(TelreRexServerSettings.HttpIviPortAuth1)
                    || args.PropertyName == nameof(TelreRexServerSettings.Iviusername)
                    || args.PropertyName == nameof(TelreRexServerSettings.IP4))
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
