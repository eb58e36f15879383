/*
 * A named, marked, disposable GPIO sensor tied to the channel that owns it.
 */
using System;
namespace TelreRex.Client.SDK;

public interface IGpioSensor: IMarked, IDisposable 
{
    string Name { get; }
    IServerChannel ChannelOwner { get; }
}
