using System;

namespace TelreRex
{
	/// <summary>
	/// The server's answer in the ONVIF tunnel: the packet, in the layout that its first field
	/// names, carrying the camera's reply to the request with the same seqno.
	/// </summary>
	internal class OnvifMessage : TelreRexMessage
	{
		public OnvifCommandsPacket Packet { get; }

		public OnvifMessage(byte[] body)
		{
			Packet = OnvifMessageFactory.Create(BitConverter.ToInt32(body, 0)).Deserialize(body);
		}

		public override string ToString() => $"OnvifMessage: seqno {Packet.seqno}, cam {Packet.camno}, {Packet.datasize} bytes";
	}
}
