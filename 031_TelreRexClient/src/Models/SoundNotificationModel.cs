/*
 * Holds sound notification settings saved through DataContract serialization: the list of sources
 * and the device list width, both reset to defaults after loading when missing.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
[DataContract(Namespace = "")]
[Enterprise]
public class SoundNotificationModel : NotifyObject
{
	[DataMember]
	public ObservableCollection<SoundNotificationSource> Sources { get; private set; } = new ObservableCollection<SoundNotificationSource>();

	public double DeviceListWidth
	{
		get => _deviceListWidth;
		set => SetProperty(ref _deviceListWidth, value);
	}

	[OnDeserialized]
	private void OnDeserialized(StreamingContext streamingContext)
	{
		if (Sources == null) {
			Sources = new ObservableCollection<SoundNotificationSource>();
		}

		// DataContractSerializer does not run field initializers, so a missing width arrives as 0.
		// A zero or NaN width is reset to 300, and a missing Sources list is recreated empty.
		if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon) {
			DeviceListWidth = 300;
		}
	}

	[DataMember(Name = nameof(DeviceListWidth))]
	private double _deviceListWidth = 300;
}

}
