/*
 * Holds the Orion integration settings (enabled flag, diagnostics flag, remote host and channel
 * mappings) as a data contract, and moves them to and from a settings storage under one fixed
 * section. Read falls back to defaults built by a factory, and Save writes the current instance to
 * the same section. The constructor copies each channel into the nested ChannelDescriptor, so the
 * stored array holds only that data-contract type.
 */
using TelreRex.Client.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using OrionIntegration;
using Marker = TelreRex.Client.SDK.Marker;

namespace TelreRex.Client.Integration.Orion
{
    [DataContract(Namespace = "")]
    public class OrionSettings
    {
        /// <summary>
        /// nameof yields the text "OrionInteraction", so Read and Save share this section key.
        /// </summary>
        private const string SectionName = nameof(OrionInteraction);

        [DataMember]
        public bool IsEnabled { get; private set; }

        [DataMember]
        public bool IsDiagnosticEnabled { get; private set; }

        [DataMember]
        public string RemoteHost { get; private set; }

        [DataMember]
        public IChannelDescriptor[] Channels { get; private set; }

        public OrionSettings(bool isEnabled, bool isDiagnosticEnabled, string remoteHost, IReadOnlyList<IChannelDescriptor> channels)
        {
            IsEnabled = isEnabled;
            IsDiagnosticEnabled = isDiagnosticEnabled;
            RemoteHost = remoteHost;
            // A null list throws ArgumentNullException from Select. Each copied descriptor keeps
            // only Marker and IndexInOrion.
            Channels = channels.Select(ChannelDescriptor.Create).Cast<IChannelDescriptor>().ToArray();
        }

        public static OrionSettings Read(ISettingsStorage settingsStorage)
        {
            if (settingsStorage is null)
            {
                throw new ArgumentNullException(nameof(settingsStorage));
            }

            OrionSettings settings = settingsStorage.Deserialize(SectionName, () =>
            {
                // The fallback factory gives these defaults: disabled, diagnostics on, an empty
                // host and no channels.
                return new OrionSettings(false, true, string.Empty, Array.Empty<IChannelDescriptor>());
            });

            return settings;
        }

        public void Save(ISettingsStorage settingsStorage)
        {
            if (settingsStorage is null)
            {
                throw new ArgumentNullException(nameof(settingsStorage));
            }

            settingsStorage.Serialize(this, SectionName);
        }

        [DataContract(Namespace = "")]
        public class ChannelDescriptor : IChannelDescriptor
        {
            [DataMember]
            public Marker Marker { get; set; }
            [DataMember]
            public int IndexInOrion { get; set; }

            public static ChannelDescriptor Create(IChannelDescriptor channel)
            {
                return new ChannelDescriptor { Marker = channel.Marker, IndexInOrion = channel.IndexInOrion };
            }
        }
    }
}
