/*
 * Callbacks for manual channel settings: ONVIF PTZ errors, bidirectional audio setup errors and
 * trace text.
 */
namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public interface IChannelManualSettingsReporter
{
    void OnGetOnvifPtzSettingsError(Exception ex);
    void OnConfigCameraForBidirectionalAudioError(Exception ex);
    void Trace(string message);
}
