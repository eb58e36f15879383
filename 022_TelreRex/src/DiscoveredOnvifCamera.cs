/*
 * Immutable value holder for one camera reported by discovery; the constructor stores each
 * argument unchanged into a get-only property, so nothing is validated or derived here.
 */
using JetBrains.Annotations;

namespace TelreRex;

[PublicAPI]
public class DiscoveredOnvifCamera
{
    public string Address { get; }
    public int Port { get; }
    public string Name { get; }
    public string HwAddr { get; }
    public bool HwConflict { get; }
    public int CamIndex { get; }
    public int ErrorCode { get; }

    public DiscoveredOnvifCamera(string address, int port, string name, string hwAddr, bool hwConflict, int camIndex, int errorCode)
    {
        Address = address;
        Port = port;
        Name = name;
        HwAddr = hwAddr;
        HwConflict = hwConflict;
        CamIndex = camIndex;
        ErrorCode = errorCode;
    }
}
