/*
 * Holds a channel's GPIO layout: the input and output pin counts plus one ONVIF token per pin. It
 * is seeded from the channel's GpioProps, and on apply it writes to the server only the counts and
 * tokens that differ from the channel. Token arrays are positional, so entry i belongs to pin i
 * both when read from the channel and when written back through a key pattern filled with the
 * channel ID and pin index. The values can also be filled from digital input and relay config
 * lists or from a DTO record, and they can be compared and cloned. The nested watcher relays
 * pin-count changes on GpioProps and token changes on the output pins.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Settings.Onvif;

public class OnvifGpioSettingsOnServer : ChannelSettingOnServerBase<OnvifGpioSettingsOnServer>
{
    public record DTO(int NumInPins, int NumOutPins, string[] DigitalInputsTokens, string[] RelayTokens);

    public int NumInPins { get; set; }

    public int NumOutPins { get; set; }

    public string[] DigitalInputsTokens { get; set; }

    public string[] RelayTokens { get; set; }


    public OnvifGpioSettingsOnServer(TelreRexChannel camera) : base(camera.ChannelID) {
        NumInPins = camera.GpioProps.NumInPins;
        NumOutPins = camera.GpioProps.NumOutPins;
        // Pins without a token keep their entry, so an array position matches the pin index.
        // Tokens "a", "", "c" give ["a", "", "c"].
        DigitalInputsTokens =
            [..camera.GpioProps.InPins.Select(pin => pin.OnvifToken)];
        RelayTokens =
            [..camera.GpioProps.OutPins.Select(pin => pin.OnvifToken)];
        }


    /// <summary>
    /// Used by Clone, which sets every value itself.
    /// </summary>
    private OnvifGpioSettingsOnServer(int channelId) : base(channelId) {
        }


    internal override Task<OnvifGpioSettingsOnServer> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken) {
        // A channel ID at or past the channel count throws before the channel list is indexed.
        if (ChannelId >= server.Channels.Count)
            {
            throw new ArgumentOutOfRangeException();
            }

        var camera = server.Channels[ChannelId];

        // Counts are written only when they differ from the channel's current values.
        if (NumInPins != camera.GpioProps.NumInPins) {
            SetChannelValue(server, "video.input.[{0}].gpio.numinpins", NumInPins);
            }
        if (NumOutPins != camera.GpioProps.NumOutPins) {
            SetChannelValue(server, "video.input.[{0}].gpio.numoutpins", NumOutPins);
            }


        // Input and output tokens share one helper; each pattern takes {0} for the channel and {1}
        // for the pin.
        SetTokens(DigitalInputsTokens, camera.GpioProps.InPins, "video.input.[{0}].gpio.inpins.[{1}].token", server);
        SetTokens(RelayTokens, camera.GpioProps.OutPins, "video.input.[{0}].gpio.outpins.[{1}].token", server);


        // Returns a copy, so later edits to this instance do not change the returned result.
        return Task.FromResult(Clone());
        }


    /// <summary>
    /// Walks the channel's pins, not the token array. With 4 pins and tokens ["a", "b"], pins 0 and
    /// 1 are written only where their tokens differ, and pins 2 and 3 get null. Tokens beyond the
    /// pin count are ignored.
    /// </summary>
    private void SetTokens(string[] tokens, PinProperties[] pins, string settingsPattern, TelreRexServer server)
        {
        for (var i = 0; i < pins.Length; i++)
            {
            if (i >= tokens.Length) {
                SetOutPinValue(server, i, settingsPattern, null);
                continue;
                }

            if (AreStringSettingsEqual(tokens[i], pins[i].OnvifToken))
                {
                continue;
                }

            SetOutPinValue(server, i, settingsPattern, tokens[i]);
            }
        }


    /// <summary>
    /// Fills {0} with this channel ID and {1} with pinIndex, then writes the value through
    /// SetValue.
    /// </summary>
    private void SetOutPinValue(TelreRexServer server, int pinIndex, string key, string value)
        {
        SetValue(server, string.Format(key, ChannelId, pinIndex), value);
        }


    /// <summary>
    /// Builds new token arrays, so replacing entries in the copy's arrays leaves this instance's
    /// arrays untouched.
    /// </summary>
    public OnvifGpioSettingsOnServer Clone() {
        return new OnvifGpioSettingsOnServer(ChannelId) {
            NumInPins = NumInPins,
            NumOutPins = NumOutPins,
            DigitalInputsTokens = [..DigitalInputsTokens.Select(token => token)],
            RelayTokens = [..RelayTokens.Select(token => token)]
            };
        }


    /// <summary>
    /// Counts are only lowered to fit the lists, never raised: NumInPins 8 with 4 inputs becomes 4,
    /// while 2 with 4 inputs stays 2. The tokens are replaced with one entry per list item.
    /// </summary>
    public void CopyFrom(System.Collections.Generic.IReadOnlyList<DigitalInputConfig> digitalInputsConfig,
        System.Collections.Generic.IReadOnlyList<RelayConfig> relaysConfig) {
        if (NumInPins > digitalInputsConfig.Count) {
            NumInPins = digitalInputsConfig.Count;
            }
        if (NumOutPins > relaysConfig.Count) {
            NumOutPins = relaysConfig.Count;
            }

        DigitalInputsTokens = [..digitalInputsConfig.Select(pin => pin.Token)];
        RelayTokens = [..relaysConfig.Select(pin => pin.Token)];
        }


    public DTO GetDTO() {
        return new DTO(NumInPins, NumOutPins, DigitalInputsTokens, RelayTokens);
        }


    public void CopyFrom(DTO dto) {
        NumInPins = dto.NumInPins;
        NumOutPins = dto.NumOutPins;
        DigitalInputsTokens = dto.DigitalInputsTokens;
        RelayTokens = dto.RelayTokens;
        }


    /// <summary>
    /// Counts are compared by value and token arrays by the per-entry helper below.
    /// </summary>
    public bool Equals(OnvifGpioSettingsOnServer other) {
        return NumInPins == other.NumInPins &&
               NumOutPins == other.NumOutPins &&
               AreStringSettingsEqual(DigitalInputsTokens, other.DigitalInputsTokens) &&
               AreStringSettingsEqual(RelayTokens, other.RelayTokens);
        }


    /// <summary>
    /// Arrays of different length are unequal; otherwise every position must match under the base
    /// string comparison, so ["a", "b"] and ["b", "a"] differ.
    /// </summary>
    private bool AreStringSettingsEqual(string[] x, string[] y) {
        if (x.Length != y.Length) {
            return false;
            }

        for (var i = 0; i < x.Length; i++) {
            if (!AreStringSettingsEqual(x[i], y[i])) {
                return false;
                }
            }

        return true;
        }


    public override bool Equals(object obj) {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((OnvifGpioSettingsOnServer)obj);
        }


    public static IPropertyWatcher CreateWatcher(TelreRexChannel channel)
        {
        return new Watcher(channel);
        }


    private class Watcher : PropertyWatcherBase
        {
        private readonly TelreRexChannel _channel;


        /// <summary>
        /// Subscribes to GpioProps and to each pin in OutPins; Dispose removes the same handlers.
        /// </summary>
        public Watcher(TelreRexChannel channel)
            {
            _channel = channel;
            _channel.GpioProps.PropertyChanged += GpioPropsOnPropertyChanged;
            foreach (var property in _channel.GpioProps.OutPins) {
                property.PropertyChanged += PinOnPropertyChanged;
                }
            }


        public override void Dispose() {
            _channel.GpioProps.PropertyChanged -= GpioPropsOnPropertyChanged;
            foreach (var property in _channel.GpioProps.OutPins) {
                property.PropertyChanged -= PinOnPropertyChanged;
                }

            base.Dispose();
            }


        private void GpioPropsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            switch (args.PropertyName) {
                case nameof(TelreRexChannel.GpioProps.NumInPins):
                case nameof(TelreRexChannel.GpioProps.NumOutPins):
                    InvokePropertyChanged(sender, args);
                    break;
                }
            }


        /// <summary>
        /// Only OnvifToken changes are forwarded, and the sender passed on is the pin, not the
        /// channel.
        /// </summary>
        private void PinOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            switch (args.PropertyName) {
                case nameof(PinProperties.OnvifToken):
                    InvokePropertyChanged(sender, args);
                    break;
                }
            }
        }
    }
