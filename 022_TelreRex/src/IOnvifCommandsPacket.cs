/*
 * Converts ONVIF command packets to and from bytes and builds one for a camera request;
 * tcp_hold_sock defaults to 0.
 */
namespace TelreRex {
	interface IOnvifCommandsPacket {
		OnvifCommandsPacket Deserialize(byte[] buffer);

		byte[] Serialize(OnvifCommandsPacket packet);

		OnvifCommandsPacket PrepareOnvifCommandToServer(System.Uri uri, short id, int camNo, byte[] data, short timeout, int tcp_hold_sock = 0);
	}
}
