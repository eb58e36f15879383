/*
 * Holds a channel's camera connection values (address, two ports, login, password) and seeds them
 * from a channel object. When applied, it writes back to the server only the values that differ
 * from the channel. Apply works on a copy and returns it, so the instance it is called on keeps
 * its values. GetDTO and CopyFrom move the five values out and in as a flat record. The nested
 * watcher relays channel changes to the address, ONVIF port, user name and password.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Settings.Onvif;

[PublicAPI]
public class OnvifConnectionSettings : ChannelSettingOnServerBase<OnvifConnectionSettings>
{
    /// <summary>
    /// Positional record carrying the same five values as the properties, in the same order.
    /// </summary>
    public record DTO(string IP, int Port, int PortOnvif, string Login, string Password);

    public string IP { get; set; }
    public int Port { get; set; }
    public int PortOnvif { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }


    /// <summary>
    /// Null text becomes an empty string, and a zero port falls back to a default: Port 0 gives 554
    /// and PortOnvif 0 gives 80, while a port of 8554 is kept as is.
    /// </summary>
    public OnvifConnectionSettings([NotNull] TelreRexChannel camera) : base(camera.ChannelID) {
        IP = camera.IPAddress ?? string.Empty;
        Port = camera.Port != 0 ? camera.Port : 554;
        PortOnvif = camera.PortOnvif != 0 ? camera.PortOnvif : 80;
        Login = camera.UserName ?? string.Empty;
        Password = camera.Password ?? string.Empty;
        }


    /// <summary>
    /// Used by Clone, which sets every value itself.
    /// </summary>
    private OnvifConnectionSettings(int channelId) : base(channelId) {
        }


    internal override Task<OnvifConnectionSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken) {
        // A channel ID at or past the channel count has no entry to compare with, so the call
        // throws before indexing.
        if (ChannelId >= server.Channels.Count)
            {
            throw new ArgumentOutOfRangeException();
            }

        var camera = server.Channels[ChannelId];
        var clonedSettings = Clone();

        // A zero ONVIF port on the copy becomes 80 before the comparison, so 0 is never written.
        if(clonedSettings.PortOnvif == 0)
            {
            clonedSettings.PortOnvif = 80;
            }

        // Each field is compared with the channel's current value and written only when it
        // differs; the strings go through the base class comparison.
        if (!AreStringSettingsEqual(clonedSettings.IP, camera.IPAddress)) {
            SetChannelValue(server, "video.input.[{0}].ip", clonedSettings.IP);
            }
        if (clonedSettings.Port != camera.Port) {
            SetChannelValue(server, "video.input.[{0}].port", clonedSettings.Port);
            }
        if (clonedSettings.PortOnvif != camera.PortOnvif) {
            SetChannelValue(server, "video.input.[{0}].portOnvif", clonedSettings.PortOnvif);
            }
        if (!AreStringSettingsEqual(clonedSettings.Login, camera.UserName)) {
            SetChannelValue(server, "video.input.[{0}].username", clonedSettings.Login);
            }
        if (!AreStringSettingsEqual(clonedSettings.Password, camera.Password)) {
            SetChannelValue(server, "video.input.[{0}].cam_password", clonedSettings.Password);
            // The new password is also set on the channel object, not only written as a setting.
            camera.SetPasswordInternal(clonedSettings.Password);
            }

        // Set on every apply, whether or not any value changed.
        camera.IsSignalLost = true;

        // Returns the copy, including the PortOnvif default, as an already completed task.
        return Task.FromResult(clonedSettings);
        }


    public OnvifConnectionSettings Clone() {
        return new OnvifConnectionSettings(ChannelId) {
            IP = IP,
            Port = Port,
            PortOnvif = PortOnvif,
            Login = Login,
            Password = Password,
            };
        }


    public DTO GetDTO() {
        return new DTO(IP, Port, PortOnvif, Login, Password);
        }


    public void CopyFrom(DTO dto) {
        IP = dto.IP;
        Port = dto.Port;
        PortOnvif = dto.PortOnvif;
        Login = dto.Login;
        Password = dto.Password;
        }
    
    
    public bool Equals(OnvifConnectionSettings other) {
        return AreStringSettingsEqual(IP, other.IP) &&
               Port == other.Port &&
               PortOnvif == other.PortOnvif &&
               AreStringSettingsEqual(Login, other.Login) &&
               AreStringSettingsEqual(Password, other.Password);
        }


    public override bool Equals(object obj) {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((OnvifConnectionSettings)obj);
        }


    public static IPropertyWatcher CreateWatcher(TelreRexChannel channel)
        {
        return new Watcher(channel);
        }


    /// <summary>
    /// Forwards channel PropertyChanged events only for the address, ONVIF port, user name and
    /// password, and drops other property names.
    /// </summary>
    private class Watcher : PropertyWatcherBase
        {
        private readonly TelreRexChannel _channel;


        public Watcher(TelreRexChannel channel)
            {
            _channel = channel;
            _channel.PropertyChanged += ChannelOnPropertyChanged;
            }


        /// <summary>
        /// Unsubscribes from the channel before base disposal, so the channel no longer calls this
        /// handler.
        /// </summary>
        public override void Dispose() {
            _channel.PropertyChanged -= ChannelOnPropertyChanged;
            base.Dispose();
            }


        private void ChannelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            switch (args.PropertyName) {
                case nameof(TelreRexChannel.IPAddress):
                case nameof(TelreRexChannel.PortOnvif):
                case nameof(TelreRexChannel.UserName):
                case nameof(TelreRexChannel.Password):
                    InvokePropertyChanged(sender, args);
                    break;
                }
            }
        }
    }
