/*
 * Holds a channel's user icon, an index plus a color, and converts it to and from the JSON text
 * stored in the channel's UserIcon property. The constructor reads that text after turning single
 * quotes into double quotes. ApplyAsync reverses the swap and writes to the server only when the
 * text differs from the channel's current value. It returns a clone taken before the write. A
 * nested watcher forwards only UserIcon change notifications.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Settings
{
    public class UserIconSettings : SettingsSnapshot<UserIconSettings>, IEquatable<UserIconSettings>
    {
        /// <summary>
        /// Selects the channel in server.Channels and in the setting key; the two-argument private
        /// constructor leaves it at 0.
        /// </summary>
        private readonly int _channelId;
        /// <summary>
        /// IconIndex -1 means no icon, and Deserialize falls back to -1 for empty or unreadable
        /// text. Setting false clears the icon; setting true keeps the current IconIndex.
        /// </summary>
        public bool IsExist
        {
            get { return IconIndex != -1; }
            set { if (!value) IconIndex = -1; }
        }
        public int IconIndex { get; set; }
        public System.Drawing.Color Color { get; set; }

        public UserIconSettings(TelreRexChannel channel)
        {
            _channelId = channel.ChannelID;
            // A null UserIcon stays null, which Deserialize treats as no icon.
            Deserialize(channel.UserIcon?.Replace('\'', '"'), out var iconIndex, out var color);
            IconIndex = iconIndex;
            Color = color;
        }

        private UserIconSettings(int iconIndex, System.Drawing.Color color)
        {
            IconIndex = iconIndex;
            Color = color;
        }

        private UserIconSettings(int channelId, int iconIndex, System.Drawing.Color color)
            : this(iconIndex, color)
        {
            _channelId = channelId;
        }

        internal override Task<UserIconSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            // Example: a serialized black icon 3, {"Color":-16777216,"Icon":3}, is stored as
            // {'Color':-16777216,'Icon':3}.
            string userIconData = Serialize().Replace('\"', '\'');
            // Taken before the write, so the returned snapshot keeps the applied values even if
            // this object is edited later.
            var snapshot = Clone();
            // An unchanged value causes no SetValue call.
            if (!AreStringSettingsEqual(server.Channels[_channelId].UserIcon, userIconData))
            {
                // For channel 2 the key is video.input.[2].userdata.icon.
                SetValue(server, $"video.input.[{_channelId}].userdata.icon", userIconData);
            }
            return Task.FromResult(snapshot);
        }

        public UserIconSettings Clone()
        {
            return new UserIconSettings(_channelId, IconIndex, Color);
        }

        public bool Equals(UserIconSettings other)
        {
            if (other is null)
                return false;
            return IconIndex == other.IconIndex && Color == other.Color;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((UserIconSettings) obj);
        }

        /// <summary>
        /// The watcher subscribes to PropertyChanged at once; disposing it unsubscribes.
        /// </summary>
        public static IPropertyWatcher CreateWatcher(TelreRexChannel channel)
        {
            return new Watcher(channel);
        }

        /// <summary>
        /// Raises a change only for TelreRexChannel.UserIcon and ignores every other channel
        /// property.
        /// </summary>
        private class Watcher : PropertyWatcherBase
        {
            private readonly TelreRexChannel _channel;
            public Watcher(TelreRexChannel channel)
            {
                _channel = channel;
                _channel.PropertyChanged += ChannelOnPropertyChanged;
            }

            private void ChannelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
            {
                switch (args.PropertyName)
                {
                    case nameof(TelreRexChannel.UserIcon):
                        InvokePropertyChanged(sender, args);
                        break;
                    default:
                        break;
                }
            }

            public override void Dispose()
            {
                _channel.PropertyChanged -= ChannelOnPropertyChanged;
                base.Dispose();
            }
        }

        /// <summary>
        /// Stores the color as its 32-bit ARGB integer and returns the JSON as UTF-8 text.
        /// </summary>
        private string Serialize()
        {
            var iconData = new IconDataVer1
            {
                Icon = IconIndex,
                Color = Color.ToArgb(),
            };

            var serializer = new DataContractJsonSerializer(typeof(IconDataVer1));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, iconData);
                var bytes = stream.ToArray();
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Null, empty or unparseable text, or any exception while reading, leaves index -1 and
        /// black. Members missing from valid JSON read as 0, so {} gives index 0 and transparent
        /// black.
        /// </summary>
        private static void Deserialize(string iconData, out int iconIndex, out System.Drawing.Color color)
        {
            iconIndex = -1;
            color = System.Drawing.Color.Black;
            if (string.IsNullOrEmpty(iconData))
                return;
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(IconDataVer1));
                using var stream = new MemoryStream(Encoding.UTF8.GetBytes(iconData));
                var data = (IconDataVer1) serializer.ReadObject(stream);
                iconIndex = data.Icon;
                color = System.Drawing.Color.FromArgb(data.Color);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The property names Icon and Color are the JSON keys, so renaming them changes the stored
        /// format.
        /// </summary>
        [DataContract]
        public struct IconDataVer1
        {
            [DataMember]
            public int Icon { get; set; }
            [DataMember]
            public int Color { get; set; }
        }
    }
}
