/*
 * A camera input pin that only supplies its default name on top of GpioPin's behaviour.
 */
using TelreRex.Client.SDK;
using System.Text.Json;

namespace TelreRex.IntegrationV1;

public sealed class GpioInPin : GpioPin, ICameraInPin
{
    public GpioInPin(PinProperties pin, Marker marker, int index, IServerChannel owner) : base(pin, marker, index, owner)
    {
    }

    protected override string GetDefaultName() => "Вход";
}
