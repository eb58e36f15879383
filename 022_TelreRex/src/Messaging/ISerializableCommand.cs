/*
 * Commands that turn themselves into bytes for a given protocol version.
 */
namespace TelreRex.Messaging
{
	internal interface ISerializableCommand
	{
		byte[] Serialize(int protocolVersion);
	}
}
