/*
 * Finds the model for an archive temperature glyph: the channel matching its marker is looked up,
 * that channel's first GPIO sensor becomes the model, and the glyph is shown with
 * ArchiveTemperatureSensorViewModel.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Models;

[DataContract(Namespace = "")]
public class ArchiveTemperatureSensorGlyphDescriptor : SensorGlyphDescriptor
{

    public ArchiveTemperatureSensorGlyphDescriptor(Marker marker)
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
        // The first sensor is read under the collection's SyncRoot lock; an empty list leaves
        // model null and returns false.
        lock (sensors.SyncRoot)
            model = sensors.FirstOrDefault();
        return model != null;
    }

    public override Type ViewModelType => typeof(ArchiveTemperatureSensorViewModel);
}
