namespace TelreRex.Configurator.Views;

/// <summary>
/// The channel's camera model and streams (RTSP, MJPEG, second stream, audio, PTZ, pins).
/// </summary>
public partial class ChannelManualSettingsView
{
    public ChannelManualSettingsView() => InitializeComponent();
}
