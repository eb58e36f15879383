using System.ComponentModel;
using TelreRex.Utils;

namespace TelreRex.Settings
{
	/// <summary>
	/// A channel's settings that the configurator edits together: its name, location and picture
	/// transformation, with its integration fields.
	/// </summary>
	public class ChannelCommonSettings : ChannelSettingOnServerBase<ChannelCommonSettings>, IEquatable<ChannelCommonSettings>
	{
		private readonly ChannelIntegrationSettings _integration;

		public ChannelCommonSettings(TelreRexChannel channel) : base(channel.ChannelID)
		{
			Name = channel.Name;
			Location = channel.Location1251;
			ImageTransformation = (ImageTransformationType)channel.ImageTransformation;
			_integration = new ChannelIntegrationSettings(channel);
		}

		private ChannelCommonSettings(int channelId, ChannelIntegrationSettings integration) : base(channelId)
		{
			_integration = integration;
		}

		public string Name { get; set; }

		public string Location { get; set; }

		public ImageTransformationType ImageTransformation { get; set; }

		public string ExtraID { get => _integration.ExtraID; set => _integration.ExtraID = value; }

		public string ExtraName { get => _integration.ExtraName; set => _integration.ExtraName = value; }

		public string Latitude { get => _integration.Latitude; set => _integration.Latitude = value; }

		public string Longitude { get => _integration.Longitude; set => _integration.Longitude = value; }

		public string TitleShort { get => _integration.TitleShort; set => _integration.TitleShort = value; }

		public string HomeAddress { get => _integration.HomeAddress; set => _integration.HomeAddress = value; }

		public string DistrictName { get => _integration.DistrictName; set => _integration.DistrictName = value; }

		public string CameraTypeName { get => _integration.CameraTypeName; set => _integration.CameraTypeName = value; }

		public ChannelCommonSettings Clone()
			=> new ChannelCommonSettings(ChannelId, _integration.Clone())
			{
				Name = Name,
				Location = Location,
				ImageTransformation = ImageTransformation,
			};

		/// <summary>
		/// Writes the name, location and transformation that differ from the channel's, then the
		/// integration fields.
		/// </summary>
		internal override async Task<ChannelCommonSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
		{
			if (ChannelId >= server.Channels.Count)
				throw new ArgumentOutOfRangeException();

			var newSettings = Clone();
			var channel = server.Channels[ChannelId];
			if (!AreStringSettingsEqual(channel.Name, newSettings.Name))
				SetChannelValue(server, "video.input.[{0}].title1251", TelreRexEncoding.ReencodeFrom1251(newSettings.Name));
			if (!AreStringSettingsEqual(channel.Location1251, newSettings.Location))
				SetChannelValue(server, "video.input.[{0}].location1251", TelreRexEncoding.ReencodeFrom1251(newSettings.Location));
			if (channel.ImageTransformation != (int)newSettings.ImageTransformation)
				SetChannelValue(server, "video.input.[{0}].imagetransformation", (int)newSettings.ImageTransformation);

			var integration = newSettings._integration.Clone();
			integration.Trace = Trace;
			integration.SuppressReconnection = SuppressReconnection;
			await integration.ApplyAsync(server, cancellationToken).ConfigureAwait(false);
			return newSettings;
		}

		public bool Equals(ChannelCommonSettings other)
			=> other != null && ChannelId == other.ChannelId && AreStringSettingsEqual(Name, other.Name) && AreStringSettingsEqual(Location, other.Location)
			   && ImageTransformation == other.ImageTransformation && _integration.Equals(other._integration);

		public override bool Equals(object obj) => Equals(obj as ChannelCommonSettings);

		public override int GetHashCode() => ChannelId;

		/// <summary>
		/// Reports changes of the channel's name, location and transformation, and of its
		/// integration fields.
		/// </summary>
		public static IPropertyWatcher CreateWatcher(TelreRexChannel channel) => new Watcher(channel);

		private sealed class Watcher : PropertyWatcherBase
		{
			private readonly TelreRexChannel _channel;
			private readonly IPropertyWatcher _integration;

			public Watcher(TelreRexChannel channel)
			{
				_channel = channel;
				_channel.PropertyChanged += ChannelOnPropertyChanged;
				_integration = ChannelIntegrationSettings.CreateWatcher(channel);
				_integration.PropertyChanged += InvokePropertyChanged;
			}

			private void ChannelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
			{
				if (args.PropertyName is nameof(TelreRexChannel.Name) or nameof(TelreRexChannel.Location1251) or nameof(TelreRexChannel.ImageTransformation))
					InvokePropertyChanged(sender, args);
			}

			public override void Dispose()
			{
				_channel.PropertyChanged -= ChannelOnPropertyChanged;
				_integration.PropertyChanged -= InvokePropertyChanged;
				_integration.Dispose();
				base.Dispose();
			}
		}
	}
}
