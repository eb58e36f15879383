/*
 * Applies the shared pin-settings editing to input pins, reading each pin's stored settings from
 * the channel's GPIO input list.
 */
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    public class CameraInPinSettings : CameraPinSettings
    {
        public CameraInPinSettings(TelreRexChannel channel, int pinId) : base(channel, pinId, true)
        {
        }

        protected override IpCameraPinSettings GetPinSettings(TelreRexChannel channel, int pinId)
        {
            return channel.Gpio.GetInPinSettings(pinId);
        }
    }
}
