/*
 * Byte codes for why a connection closed; Unknown is 0, the default.
 */
namespace TelreRex {
	public enum CloseReason : byte {
		Unknown = 0,
		ServerShutdown = 1,
		ClientClosing = 2,
		ServerClosing = 3,
		ApplicationError = 4,
		SocketError = 5,
		TimeOut = 6,
		ProtocolError = 7,
		InternalError = 8
	}
}
