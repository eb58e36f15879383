using System.Collections;

namespace TelreRex.Client.SDK;

/// <summary>
/// The inputs and outputs of a camera's GPIO: their states and which of them changed, one bit each.
/// </summary>
public class IPCameraGPIOLogMessage : CameraLogMessage
{
    public BitArray InputsState { get; set; }

    public BitArray InputsChangeMask { get; set; }

    public BitArray OutputsState { get; set; }

    public BitArray OutputsChangeMask { get; set; }
}
