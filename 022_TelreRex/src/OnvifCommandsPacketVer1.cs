using System;
using System.IO;
using System.Text;

namespace TelreRex
{
	/// <summary>
	/// Layout 1 of an ONVIF tunnel packet, little-endian: version, seqno, camno (int32 each), the
	/// camera's address as 16 bytes of zero-padded ASCII text, port (uint16), timeout in seconds
	/// (int16), datasize (int32), then the data: the request that the server passes on to the
	/// camera, or the camera's answer.
	/// </summary>
	internal class OnvifCommandsPacketVer1 : IOnvifCommandsPacket
	{
		protected virtual int Version => 1;

		public OnvifCommandsPacket PrepareOnvifCommandToServer(Uri uri, short id, int camNo, byte[] data, short timeout, int tcp_hold_sock = 0)
		{
			var ip = new byte[16];
			if (uri != null)
			{
				Encoding.ASCII.GetBytes(uri.Host, 0, Math.Min(uri.Host.Length, ip.Length - 1), ip, 0);
			}

			data ??= Array.Empty<byte>();
			return new OnvifCommandsPacket
			{
				version = Version,
				seqno = id,
				camno = camNo,
				ip = ip,
				port = (ushort)(uri?.Port ?? 0),
				timeout = timeout,
				datasize = data.Length,
				tcp_hold_sock = tcp_hold_sock,
				data = data
			};
		}

		public byte[] Serialize(OnvifCommandsPacket packet)
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write(Version);
				writer.Write(packet.seqno);
				writer.Write(packet.camno);
				writer.Write(packet.ip ?? new byte[16], 0, 16);
				writer.Write(packet.port);
				writer.Write(packet.timeout);
				writer.Write(packet.datasize);
				WriteExtra(writer, packet);
				writer.Write(packet.data ?? Array.Empty<byte>(), 0, packet.datasize);
				writer.Flush();
				return stream.ToArray();
			}
		}

		public OnvifCommandsPacket Deserialize(byte[] buffer)
		{
			using (var reader = new BinaryReader(new MemoryStream(buffer)))
			{
				var packet = new OnvifCommandsPacket
				{
					version = reader.ReadInt32(),
					seqno = reader.ReadInt32(),
					camno = reader.ReadInt32(),
					ip = reader.ReadBytes(16),
					port = reader.ReadUInt16(),
					timeout = reader.ReadInt16(),
					datasize = reader.ReadInt32()
				};
				packet.tcp_hold_sock = ReadExtra(reader);
				packet.data = reader.ReadBytes(packet.datasize);
				// A short buffer leaves datasize at what was actually read.
				packet.datasize = packet.data.Length;
				return packet;
			}
		}

		protected virtual void WriteExtra(BinaryWriter writer, OnvifCommandsPacket packet)
		{
		}

		protected virtual int ReadExtra(BinaryReader reader) => 0;
	}
}
