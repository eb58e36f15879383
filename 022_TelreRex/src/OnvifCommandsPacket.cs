/*
 * ip is marshalled as exactly 16 inline bytes via MarshalAs ByValArray; the other fields are plain
 * public values.
 */
using System.Runtime.InteropServices;

namespace TelreRex {
	internal struct OnvifCommandsPacket {
		public int version;
		public int seqno;
		public int camno;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] ip;

		public ushort port;

		public short timeout;
		public int datasize;
		public int tcp_hold_sock;

		public byte[] data;
	}
}
