using System.IO;

namespace TelreRex
{
	/// <summary>
	/// Layout 2: layout 1 with the held socket's id (int32) between datasize and the data, so
	/// that a session can keep its connection to the camera open between requests.
	/// </summary>
	internal class OnvifCommandsPacketVer2 : OnvifCommandsPacketVer1
	{
		protected override int Version => 2;

		protected override void WriteExtra(BinaryWriter writer, OnvifCommandsPacket packet)
		{
			writer.Write(packet.tcp_hold_sock);
		}

		protected override int ReadExtra(BinaryReader reader) => reader.ReadInt32();
	}
}
