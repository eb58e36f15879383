using System.Text;
using TelreRex.Networking;
using Xunit;

namespace TelreRex.Tests;

public class FramerTests
{
    private static byte[] Packet(int type, string body)
    {
        var bytes = Encoding.ASCII.GetBytes(body);
        return Encoding.ASCII.GetBytes("VIPAKSRU").Concat(BitConverter.GetBytes(type)).Concat(BitConverter.GetBytes(bytes.Length)).Concat(bytes).ToArray();
    }

    [Theory]
    [InlineData(1)]
    [InlineData(7)]
    [InlineData(100)]
    public void Packets_split_anywhere_in_the_stream_come_out_whole(int chunk)
    {
        var stream = Packet(1, "value a=1").Concat(Packet(2, "")).Concat(Packet(1, "signal login=101")).ToArray();
        var framer = new TelreRexFramer();
        var bodies = new List<string>();

        for (var offset = 0; offset < stream.Length;)
        {
            var buffer = framer.GetCurrentBuffer();
            var count = Math.Min(Math.Min(chunk, buffer.Count), stream.Length - offset);
            Array.Copy(stream, offset, buffer.Array!, buffer.Offset, count);
            offset += count;
            framer.DataReceived(count, (header, body) => bodies.Add(Encoding.ASCII.GetString(body)));
        }

        Assert.Equal(new[] { "value a=1", "", "signal login=101" }, bodies);
    }

    [Fact]
    public void A_header_without_the_marker_is_refused()
    {
        var packet = Packet(1, "x");
        packet[0] = (byte)'X';
        var framer = new TelreRexFramer();
        var buffer = framer.GetCurrentBuffer();
        Array.Copy(packet, 0, buffer.Array!, buffer.Offset, buffer.Count);

        Assert.Throws<NetworkProtocolException>(() => framer.DataReceived(buffer.Count, (_, _) => { }));
    }
}
