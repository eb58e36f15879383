using System.Text;
using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// The packet that carries an ONVIF request to a camera through the server, and its answer:
    /// version, sequence number, camera number, the camera address as text in 16 bytes, port,
    /// timeout, data size, then (version 2) the held socket, then the data.
    /// </summary>
    internal class OnvifCommandsPacketVer2 : IOnvifCommandsPacket
    {
        protected virtual int Version => 2;

        private bool HasHeldSocket => Version >= 2;

        private int HeaderSize => 4 + 4 + 4 + 16 + 2 + 2 + 4 + (HasHeldSocket ? 4 : 0);

        public OnvifCommandsPacket Deserialize(byte[] buffer)
        {
            var reader = new BytesReader(buffer);
            var packet = new OnvifCommandsPacket
            {
                version = reader.ReadInt32(),
                seqno = reader.ReadInt32(),
                camno = reader.ReadInt32(),
                ip = reader.ReadBytes(16),
                port = reader.ReadUInt16(),
                timeout = reader.ReadInt16(),
                datasize = reader.ReadInt32(),
            };
            if (HasHeldSocket)
                packet.tcp_hold_sock = reader.ReadInt32();
            packet.data = reader.ReadBytes(Math.Min(packet.datasize, reader.Remaining));
            packet.datasize = packet.data.Length;
            return packet;
        }

        public byte[] Serialize(OnvifCommandsPacket packet)
        {
            var data = packet.data ?? Array.Empty<byte>();
            var result = new byte[HeaderSize + data.Length];
            var writer = new BytesWriter(result);
            writer.Write(packet.version);
            writer.Write(packet.seqno);
            writer.Write(packet.camno);
            var ip = new byte[16];
            if (packet.ip != null)
                Array.Copy(packet.ip, ip, Math.Min(16, packet.ip.Length));
            writer.Write(ip);
            writer.Write(packet.port);
            writer.Write(packet.timeout);
            writer.Write(data.Length);
            if (HasHeldSocket)
                writer.Write(packet.tcp_hold_sock);
            writer.Write(data);
            return result;
        }

        public OnvifCommandsPacket PrepareOnvifCommandToServer(Uri uri, short id, int camNo, byte[] data, short timeout, int tcp_hold_sock = 0)
        {
            return new OnvifCommandsPacket
            {
                version = Version,
                seqno = id,
                camno = camNo,
                ip = uri == null ? new byte[16] : Encoding.ASCII.GetBytes(uri.Host.PadRight(16, '\0').Substring(0, 16)),
                port = (ushort)(uri?.Port ?? 0),
                timeout = timeout,
                datasize = data?.Length ?? 0,
                tcp_hold_sock = tcp_hold_sock,
                data = data ?? Array.Empty<byte>(),
            };
        }
    }

    /// <summary>
    /// The old layout, without the held socket.
    /// </summary>
    internal sealed class OnvifCommandsPacketVer1 : OnvifCommandsPacketVer2
    {
        protected override int Version => 1;
    }

    /// <summary>
    /// A camera's answer to an ONVIF request that went through the server.
    /// </summary>
    internal sealed class OnvifMessage : BinaryMessage
    {
        public OnvifMessage(byte[] data) : base(data)
        {
            Packet = OnvifMessageFactory.Create(BitConverter.ToInt32(data, 0)).Deserialize(data);
        }

        public OnvifCommandsPacket Packet { get; }
    }
}
