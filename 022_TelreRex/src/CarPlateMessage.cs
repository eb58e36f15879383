/*
 * Two thin BinaryMessage wrappers that only pass the raw packet bytes to the base class.
 */
namespace TelreRex;

class CarPlateMessage : BinaryMessage
{
    public CarPlateMessage(byte[] data) :base(data)
    { }
}

class SDKCommandMessage : BinaryMessage
{
    public SDKCommandMessage(byte[] data) : base(data)
    { }
}
