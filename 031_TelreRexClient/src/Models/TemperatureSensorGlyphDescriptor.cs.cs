/*
 * Finds the model for a temperature glyph: the channel matching its marker is looked up, that
 * channel's first GPIO sensor becomes the model, and the glyph is shown with
 * TemperatureSensorViewModel.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Models;

[DataContract(Namespace = "")]
public class TemperatureSensorGlyphDescriptor : SensorGlyphDescriptor
{
    public TemperatureSensorGlyphDescriptor(Marker marker)
        : base(marker)
    {
    }

    public override bool TryFindModel(IChannelsProvider channelsProvider, out object? model)
    {
        model = null;
        var channel = channelsProvider.FindAnyChannel(Marker);
        if (channel == null)
            return false;
        IReadOnlyObservableCollection<IGpioSensor> sensors = channel.Gpio.Sensors;
        // The lock on SyncRoot guards the first-item read; with no sensors the method returns
        // false.
        lock (sensors.SyncRoot)
            model = sensors.FirstOrDefault();
        return model != null;
    }

    public override Type ViewModelType => typeof(TemperatureSensorViewModel);
}
