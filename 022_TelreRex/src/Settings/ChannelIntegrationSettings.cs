/*
 * Mirrors eight descriptive text properties of a TelreRexChannel (identifiers, titles,
 * coordinates, address, district and camera type) as a settings object that can be compared,
 * copied and pushed back to a TelreRexServer. The public constructor snapshots a channel.
 * ApplyAsync then compares each field against the server's current channel at the same index and
 * writes only the fields that differ, under per-channel keys, resetting a key when the new value
 * is null or empty. A nested watcher forwards change notifications for exactly those eight channel
 * properties, so callers can notice when the mirrored values shift.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Settings
{
	public class ChannelIntegrationSettings : ChannelSettingOnServerBase<ChannelIntegrationSettings>,
		IEquatable<ChannelIntegrationSettings>
	{
		public string ExtraID { get; set; }
		
		public string ExtraName { get; set; }
		
		public string Latitude { get; set; }

		public string Longitude { get; set; }

		public string TitleShort { get; set; }

		public string HomeAddress { get; set; }

		public string DistrictName { get; set; }

		public string CameraTypeName { get; set; }

		/// <summary>
		/// Copies the channel's current values; ExtraName is taken from the channel's TitleUtf, and
		/// the same pairing is used in ApplyAsync and the watcher.
		/// </summary>
		public ChannelIntegrationSettings(TelreRexChannel channel) : base(channel.ChannelID)
		{
			ExtraID = channel.ExtraID;
			ExtraName = channel.TitleUtf;
			Latitude = channel.Latitude;
			Longitude = channel.Longitude;
			TitleShort = channel.TitleShort;
			HomeAddress = channel.HomeAddress;
			DistrictName = channel.DistrictName;
			CameraTypeName = channel.CameraTypeName;
		}

		/// <summary>
		/// Used only by Clone, which fills the properties through an initializer after setting the
		/// channel id.
		/// </summary>
		private ChannelIntegrationSettings(int channelId) : base(channelId)
		{
		}

		internal override Task<ChannelIntegrationSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
		{
			// Only an upper bound is checked: ChannelId indexes server.Channels directly, so with
			// three channels an id of 3 throws here before any value is written.
			if (ChannelId >= server.Channels.Count)
			{
				throw new ArgumentOutOfRangeException();
			}

			// The clone is both the source of the written values and the result, so later edits to
			// this instance do not change what the caller receives.
			var newSettings = Clone();
			var channel = server.Channels[ChannelId];

			if (!AreStringSettingsEqual(channel.ExtraID, newSettings.ExtraID))
			{
				// Keys embed the channel index, so ChannelId 3 gives video.input.[3].ivibrmoid;
				// each block below follows the same pattern: skip when equal, reset when empty,
				// otherwise set.
				var valueKey = $"video.input.[{ChannelId}].ivibrmoid";

				if (string.IsNullOrEmpty(newSettings.ExtraID))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, Utils.TelreRexEncoding.ReencodeFromUtf8(newSettings.ExtraID));
				}
			}

			if (!AreStringSettingsEqual(channel.TitleUtf, newSettings.ExtraName))
			{
				var valueKey = $"video.input.[{ChannelId}].titleUtf";

				if (string.IsNullOrEmpty(newSettings.ExtraName))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, Utils.TelreRexEncoding.ReencodeFromUtf8(newSettings.ExtraName));
				}
			}

			// Coordinates are passed through as stored, unlike the text fields, which go through
			// ReencodeFromUtf8 before being set.
			if (!AreStringSettingsEqual(channel.Latitude, newSettings.Latitude))
			{
				var valueKey = $"video.input.[{ChannelId}].geolat";

				if (string.IsNullOrEmpty(newSettings.Latitude))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, newSettings.Latitude);
				}
			}

			if (!AreStringSettingsEqual(channel.Longitude, newSettings.Longitude))
			{
				var valueKey = $"video.input.[{ChannelId}].geolon";

				if (string.IsNullOrEmpty(newSettings.Longitude))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, newSettings.Longitude);
				}
			}

			if (!AreStringSettingsEqual(channel.TitleShort, newSettings.TitleShort))
			{
				var valueKey = $"video.input.[{ChannelId}].titleshort";

				if (string.IsNullOrEmpty(newSettings.TitleShort))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, Utils.TelreRexEncoding.ReencodeFromUtf8(newSettings.TitleShort));
				}
			}

			if (!AreStringSettingsEqual(channel.HomeAddress, newSettings.HomeAddress))
			{
				var valueKey = $"video.input.[{ChannelId}].homeaddress";

				if (string.IsNullOrEmpty(newSettings.HomeAddress))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, Utils.TelreRexEncoding.ReencodeFromUtf8(newSettings.HomeAddress));
				}
			}

			if (!AreStringSettingsEqual(channel.DistrictName, newSettings.DistrictName))
			{
				var valueKey = $"video.input.[{ChannelId}].districtName";

				if (string.IsNullOrEmpty(newSettings.DistrictName))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, Utils.TelreRexEncoding.ReencodeFromUtf8(newSettings.DistrictName));
				}
			}

			if (!AreStringSettingsEqual(channel.CameraTypeName, newSettings.CameraTypeName))
			{
				var valueKey = $"video.input.[{ChannelId}].cameraTypeName";

				if (string.IsNullOrEmpty(newSettings.CameraTypeName))
				{
					ResetValue(server, valueKey);
				}
				else
				{
					SetChannelValue(server, valueKey, Utils.TelreRexEncoding.ReencodeFromUtf8(newSettings.CameraTypeName));
				}
			}

			// Nothing here awaits, so the task is already completed when returned.
			return Task.FromResult(newSettings);
		}

		public ChannelIntegrationSettings Clone()
		{
			return new ChannelIntegrationSettings(ChannelId) { ExtraID = ExtraID, ExtraName = ExtraName, 
				Latitude = Latitude, Longitude = Longitude, TitleShort = TitleShort, HomeAddress = HomeAddress,
				DistrictName = DistrictName, CameraTypeName = CameraTypeName };
		}

		/// <summary>
		/// Compares only the eight text properties with the shared string comparison; ChannelId is
		/// not part of equality, so settings for different channels with the same values compare
		/// equal.
		/// </summary>
		public bool Equals(ChannelIntegrationSettings other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return AreStringSettingsEqual(ExtraID, other.ExtraID) &&
			       AreStringSettingsEqual(ExtraName, other.ExtraName) &&
			       AreStringSettingsEqual(Latitude, other.Latitude) &&
			       AreStringSettingsEqual(Longitude, other.Longitude) &&
			       AreStringSettingsEqual(TitleShort, other.TitleShort) &&
			       AreStringSettingsEqual(HomeAddress, other.HomeAddress) &&
			       AreStringSettingsEqual(DistrictName, other.DistrictName) &&
			       AreStringSettingsEqual(CameraTypeName, other.CameraTypeName);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Requires an exact type match, so an instance of a derived type never equals this
			// one.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((ChannelIntegrationSettings)obj);
		}

		public static IPropertyWatcher CreateWatcher(TelreRexChannel channel)
		{
			return new Watcher(channel);
		}

		private class Watcher : PropertyWatcherBase
		{
			private readonly TelreRexChannel _channel;

			/// <summary>
			/// Subscribing here means the channel's event holds a reference to the watcher until
			/// Dispose removes the handler.
			/// </summary>
			public Watcher(TelreRexChannel channel)
			{
				_channel = channel;
				_channel.PropertyChanged += ChannelOnPropertyChanged;
			}

			public override void Dispose()
			{
				_channel.PropertyChanged -= ChannelOnPropertyChanged;
				base.Dispose();
			}

			private void ChannelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
			{
				// Forwards only changes to the eight properties this class mirrors; any other
				// property name is ignored.
				switch (args.PropertyName)
				{
					case nameof(TelreRexChannel.ExtraID):
					case nameof(TelreRexChannel.TitleUtf):
					case nameof(TelreRexChannel.Latitude):
					case nameof(TelreRexChannel.Longitude):
					case nameof(TelreRexChannel.TitleShort):
					case nameof(TelreRexChannel.HomeAddress):
					case nameof(TelreRexChannel.DistrictName):
					case nameof(TelreRexChannel.CameraTypeName):
						InvokePropertyChanged(sender, args);
						break;
				}
			}
		}
	}
}
