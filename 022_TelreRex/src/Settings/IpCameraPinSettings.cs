/*
 * Holds an editable copy of one camera GPIO pin's caption and its on and off messages, and writes
 * changes back to the server. The constructor seeds Name, MessageOn and MessageOff from a
 * PinProperties object and keeps that object for later comparison. ApplyAsync compares the edited
 * strings with the kept object and issues one SetValue or ResetValue per changed field. Each key
 * is built from the channel, the pin index and whether the pin is an input or an output. Equality
 * covers only the three editable strings, and the nested watcher forwards PropertyChanged events
 * from the live pin for those same three properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Utils;

// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace

namespace TelreRex.Settings
{
    public class IpCameraPinSettings : SettingsSnapshot<IpCameraPinSettings>, IEquatable<IpCameraPinSettings>
    {
        public int ChannelId { get; }
        public int PinId { get; }

        public string Name { get; set; }
        public string MessageOn { get; set; }
        public string MessageOff { get; set; }

        /// <summary>
        /// The pin object the snapshot was built from; ApplyAsync compares the edited strings
        /// against its current values, and Clone passes the same reference on.
        /// </summary>
        private PinProperties Properties { get; }

        /// <summary>
        /// Chooses the inpins or outpins branch of every settings key that ApplyAsync writes.
        /// </summary>
        private bool IsInPin { get; }


        public IpCameraPinSettings(int channelId, int pinIndex, PinProperties properties, bool isInPin)
        {
            ChannelId = channelId;
            PinId = pinIndex;
            Properties = properties;
            IsInPin = isInPin;
            Name = properties.Caption;
            MessageOn = properties.MessageOn;
            MessageOff = properties.MessageOff;
        }

        /// <summary>
        /// Builds a new snapshot around the same pin object, then overrides the three editable
        /// strings, since the constructor alone would reload them from the pin.
        /// </summary>
        public IpCameraPinSettings Clone()
        {
            return new IpCameraPinSettings(ChannelId, PinId, Properties, IsInPin)
            {
                Name = Name,
                MessageOn = MessageOn,
                MessageOff = MessageOff,
            };
        }


        internal override Task<IpCameraPinSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            var oldValue = Properties;
            // The clone is what gets written and what the task returns, so the caller receives a
            // snapshot separate from this one.
            var newValue = Clone();

            // The edited name is checked against the pin's Title1251 value.
            if (!AreStringSettingsEqual(oldValue.Title1251, newValue.Name))
            {
                var key = IsInPin
                    ? $@"video.input.[{ChannelId}].gpio.inpins.[{PinId}].title1251"
                    : $@"video.input.[{ChannelId}].gpio.outpins.[{PinId}].title1251";

                // An empty or null name resets the title key instead of storing an empty string;
                // any other name is passed through ReencodeFrom1251 before it is stored.
                if (string.IsNullOrEmpty(newValue.Name))
                    ResetValue(server, key);
                else
                    SetValue(server, key, TelreRexEncoding.ReencodeFrom1251(newValue.Name));
            }

            // Messages are written as given, with no re-encoding and no reset branch.
            if (!AreStringSettingsEqual(newValue.MessageOn, oldValue.MessageOn))
            {
                var key = IsInPin
                    ? $@"video.input.[{ChannelId}].gpio.inpins.[{PinId}].msg_on"
                    : $@"video.input.[{ChannelId}].gpio.outpins.[{PinId}].msg_on";

                SetValue(server, key, newValue.MessageOn);
            }

            if (!AreStringSettingsEqual(newValue.MessageOff, oldValue.MessageOff))
            {
                var key = IsInPin
                    ? $@"video.input.[{ChannelId}].gpio.inpins.[{PinId}].msg_off"
                    : $@"video.input.[{ChannelId}].gpio.outpins.[{PinId}].msg_off";

                SetValue(server, key, newValue.MessageOff);
            }

            // Nothing is awaited; the writes are issued synchronously and the finished task
            // carries the clone.
            return Task.FromResult(newValue);
        }

        public DTO GetDTO() => new DTO(Name, MessageOn, MessageOff);

        /// <summary>
        /// Overwrites only the three editable strings; channel, pin index, pin kind and the source
        /// pin object stay as they were.
        /// </summary>
        public void CopyFrom(DTO dto)
        {
            Name = dto.Name;
            MessageOn = dto.MessageOn;
            MessageOff = dto.MessageOff;
        }

        /// <summary>
        /// Only the editable strings are compared, through AreStringSettingsEqual, so snapshots of
        /// two different pins with the same texts count as equal.
        /// </summary>
        public bool Equals(IpCameraPinSettings other) => other != null
                                                     && AreStringSettingsEqual(Name, other.Name)
                                                     && AreStringSettingsEqual(MessageOn, other.MessageOn)
                                                     && AreStringSettingsEqual(MessageOff, other.MessageOff);


        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so a derived instance never equals a base instance
            // here.
            if (obj.GetType() != GetType()) return false;
            return Equals((IpCameraPinSettings)obj);
        }

        public static IPropertyWatcher CreateWatcher(TelreRexChannel channel, int pinIndex, bool isInPin)
        {
            return new Watcher(channel, pinIndex, isInPin);
        }

        public record DTO(string Name, string MessageOn, string MessageOff);


        private class Watcher : PropertyWatcherBase
        {
            /// <summary>
            /// Pairs the selected pin with the attach and detach actions for the handler; Dispose
            /// disposes this token before calling the base.
            /// </summary>
            private readonly DisposableToken<PinProperties> _notification;

            public Watcher(TelreRexChannel channel, int pinId, bool isInPin)
            {
                // The same pin kind flag as in the snapshot decides which list pinId indexes.
                var pins = isInPin ? channel.GpioProps.InPins : channel.GpioProps.OutPins;

                _notification = new DisposableToken<PinProperties>(pins[pinId],
                    pin => pin.PropertyChanged += PinOnPropertyChanged,
                    pin => pin.PropertyChanged -= PinOnPropertyChanged);
            }

            private void PinOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                // Forwards only changes to the caption and the two messages, the fields a snapshot
                // copies.
                if (args.PropertyName is nameof(PinProperties.Caption) or nameof(PinProperties.MessageOn) or nameof(PinProperties.MessageOff))
                    InvokePropertyChanged(sender, args);
            }

            public override void Dispose()
            {
                _notification.Dispose();
                base.Dispose();
            }
        }
    }
}
