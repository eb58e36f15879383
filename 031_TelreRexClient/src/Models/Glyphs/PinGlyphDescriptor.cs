using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// A pin of a camera shown on a cell; its marker is the pin's.
/// </summary>
[DataContract(Namespace = "")]
public abstract class PinGlyphDescriptor(Marker marker) : VideoCellGlyphDescriptor(marker)
{
    /// <summary>
    /// The pin with this marker among the inputs and outputs of its camera.
    /// </summary>
    public override bool TryFindModel(IChannelsProvider channelsProvider, out object? model)
    {
        model = null;
        var channel = channelsProvider.FindAnyChannel(Marker.CropToCameraMarker() ?? Marker);
        if (channel == null)
            return false;

        var gpio = channel.Gpio;
        lock (gpio.InPins.SyncRoot)
            model = gpio.InPins.FirstOrDefault(pin => pin.Marker == Marker);
        if (model == null)
        {
            lock (gpio.OutPins.SyncRoot)
                model = gpio.OutPins.FirstOrDefault(pin => pin.Marker == Marker);
        }

        return model != null;
    }
}
