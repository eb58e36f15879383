namespace TelreRex.Client.SDK;

/// <summary>
/// An output pin of a camera switched: State true is shorted, false opened.
/// </summary>
public class IPCameraOutPinSwitchingLogMessage : CameraLogMessage
{
    public int PinIndex { get; set; }

    public bool State { get; set; }
}
