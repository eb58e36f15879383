/*
 * Contract for objects that turn themselves into a byte array for sending.
 */
namespace TelreRex
{
    public interface ISerializableCommand
    {
        byte[] Serialize();
    }
}
