using System;

namespace TelreRex.Client.SDK;

/// Класс можно использовать в качестве IServerChannel
public interface IIPCameraChannel : IServerChannel
{
    (string host, int port) GetEndpoint();
    /// <summary>
    /// Raised with the failure kind when the IP camera stream fails.
    /// </summary>
    event EventHandler<IPCamErrorArgs> IPCameraError;
}
