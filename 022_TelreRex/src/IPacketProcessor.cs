/*
 * Turns a packet type and non-null body into a message, or null.
 */
using JetBrains.Annotations;

namespace TelreRex {
	interface IPacketProcessor {
		[CanBeNull]
		TelreRexMessage Process(PacketType packetType, [NotNull] byte[] body);
	}
}
