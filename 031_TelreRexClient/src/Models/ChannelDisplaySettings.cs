/*
 * Holds one channel's brightness and contrast as a data-contract object whose setters go through
 * SetProperty. After deserialization, any value outside -100 to 100 is reset to 0, and a pair of
 * zeros counts as the default.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
	[DataContract(Namespace = "")]
	public class ChannelDisplaySettings : NotifyObject
	{
		public ChannelDisplaySettings(Marker channelMarker)
		{
			Channel = channelMarker;
		}

		[DataMember(Name = nameof(Brightness))]
		private int _brightness;

		[DataMember(Name = nameof(Contrast))]
		private int _contrast;

		[DataMember(Name = nameof(Channel))]
		public Marker Channel { get; private set; }

		public int Brightness
		{
			get => this._brightness;
			set => SetProperty(ref _brightness, value);
		}

		public int Contrast
		{
			get => this._contrast;
			set => SetProperty(ref _contrast, value);
		}

		public bool IsDefault => Brightness == 0 && Contrast == 0;

		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{
			// A stored value out of range, such as Brightness 150, falls back to 0 instead of
			// failing the load.
			if (Brightness < -100 || Brightness > 100)
				Brightness = 0;

			if (Contrast < -100 || Contrast > 100)
				Contrast = 0;
		}
	}
}
