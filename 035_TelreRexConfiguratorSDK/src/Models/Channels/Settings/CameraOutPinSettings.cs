/*
 * Wraps one output pin of a camera channel, passing false to the base settings class for every
 * instance and fetching that pin's settings by id from the channel's GPIO output pins.
 */
using TelreRex.Primitives;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    /// <summary>
    /// Настройки выходного pin'а в камере
    /// </summary>
    public class CameraOutPinSettings : CameraPinSettings
    {
        public CameraOutPinSettings(TelreRexChannel channel,
            int pinId)
            : base(channel, pinId, false)
        { }

        protected override IpCameraPinSettings GetPinSettings(TelreRexChannel channel,
            int pinId)
        {
            return channel.Gpio.GetOutPinSettings(pinId);
        }
    }
}
