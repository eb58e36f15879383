using System.Net;
using Onvif;
using Onvif.Services;
using TelreRex.Messaging;
using TelreRex.PTZ;
using Xunit;

namespace TelreRex.Onvif.Tests;

public class ProtocolTests
{
    static byte[] Hex(string s) => Convert.FromHexString(s);

    [Fact]
    public void TunnelPacketComesBackAsTheServersOnvifMessage()
    {
        var builder = OnvifMessageFactory.Create(2);
        var packet = builder.PrepareOnvifCommandToServer(new Uri("http://127.0.0.1:8080"), 7, -1, "GET / HTTP/1.1\r\n"u8.ToArray(), 12, 5);
        var message = new OnvifMessage(builder.Serialize(packet));
        Assert.Equal((2, 7, -1, (ushort)8080, (short)12, 5), (message.Packet.version, message.Packet.seqno, message.Packet.camno, message.Packet.port, message.Packet.timeout, message.Packet.tcp_hold_sock));
        Assert.Equal("127.0.0.1", System.Text.Encoding.ASCII.GetString(message.Packet.ip).TrimEnd('\0'));
        Assert.Equal("GET / HTTP/1.1\r\n", System.Text.Encoding.UTF8.GetString(message.Packet.data));

        var old = OnvifMessageFactory.Create(1);
        var oldMessage = new OnvifMessage(old.Serialize(old.PrepareOnvifCommandToServer(null, 3, 2, [1, 2, 3], 0)));
        Assert.Equal((1, 3, 3, (byte)3), (oldMessage.Packet.version, oldMessage.Packet.seqno, oldMessage.Packet.datasize, oldMessage.Packet.data[2]));
    }

    [Fact]
    public void CameraAnswersBecomeTheirErrors()
    {
        const string fault = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><s:Fault><s:Code><s:Value>s:Receiver</s:Value>" +
                             "<s:Subcode><s:Value>ter:{0}</s:Value></s:Subcode></s:Code><s:Reason><s:Text>busy</s:Text></s:Reason></s:Fault></s:Body></s:Envelope>";
        Assert.Throws<OnvifAuthorizeException>(() => Proxy<Device>.ReadAnswer<SystemRebootResponse>("HTTP/1.1 401 Unauthorized\r\n\r\n"));
        Assert.Equal("busy", Assert.Throws<OnvifCameraProtocolException>(() => Proxy<Device>.ReadAnswer<SystemRebootResponse>("HTTP/1.1 500 Error\r\n\r\n" + string.Format(fault, "Busy"))).Message);
        Assert.Equal(404, Assert.Throws<OnvifCameraHttpStatusException>(() => Proxy<Device>.ReadAnswer<SystemRebootResponse>("HTTP/1.1 404 Not Found\r\n\r\n")).StatusCode);
        Assert.Throws<EmptySoapResponseException>(() => Proxy<Device>.ReadAnswer<SystemRebootResponse>("HTTP/1.1 200 OK\r\n\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body/></s:Envelope>"));
        Assert.Throws<CantDeserializeOnvifResponseException>(() => Proxy<Device>.ReadAnswer<SystemRebootResponse>("HTTP/1.1 200 OK\r\n\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><x:Other xmlns:x=\"urn:x\"/></s:Body></s:Envelope>"));
    }

    [Fact]
    public void PelcoDFramesCarryTheSumOfTheirBodyBytes()
    {
        var bytes = Hex(new PelcoD(5).command_pantilt(6, 63));
        Assert.Equal(7, bytes.Length);
        Assert.Equal((0xff, 5, 0x02), (bytes[0], bytes[1], bytes[3]));
        Assert.Equal((byte)(bytes[1] + bytes[2] + bytes[3] + bytes[4] + bytes[5]), bytes[6]);
        Assert.Equal("ff050000000005", new PelcoD(5).command_pantilt(6, 0));
    }

    [Fact]
    public void FastraxFramesEndWithTheSumOfAllBytes()
    {
        foreach (var command in new[] { new Fastrax(3).command_pantilt(8, 3), new Fastrax(3).command_zoom(1, 2), new Fastrax(3).command_preset(4, true) })
        {
            var bytes = Hex(command);
            Assert.Equal((0xa5, 3), (bytes[0], bytes[1]));
            Assert.Equal((byte)bytes[..^1].Sum(b => b), bytes[^1]);
        }
    }

    [Fact]
    public void FastraxSendsALeftPanAsTheAngleItsReplyReadsBack()
    {
        var sent = new Fastrax(3).SetPTZ(-5, 0, 1)[0].Cmd;
        new Fastrax(3).Extractor.GetCoords([0xC5, sent[3], sent[4], 0, 0, 0, 0, 0], out var pan, out _);
        Assert.Equal(355, pan, 0);
    }

    [Fact]
    public void EverfocusFramesCarryASevenBitChecksum()
    {
        var bytes = Hex(new Everfocus(70).command_zoom(1, 2));
        Assert.Equal((0xfa, 11, 2, 6, 30, 0), (bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5]));
        Assert.Equal((byte)(bytes[..^1].Sum(b => b) & 0x7f), bytes[^1]);
    }

    [Fact]
    public void CharacterProtocolsFrameTheirCommands()
    {
        // CNB800: '*', then each byte as the ASCII codes of its two hex digits, then the checksum of those codes.
        var cnb = Hex(new CNB800(0x1c).command_pantilt(8, 1));
        Assert.Equal(0x2a, cnb[0]);
        Assert.Equal("1C", System.Text.Encoding.ASCII.GetString(cnb, 1, 2));
        Assert.Equal((byte)(0x2a + cnb[1..^2].Sum(b => b)), Convert.ToByte(System.Text.Encoding.ASCII.GetString(cnb[^2..]), 16));
        // DTRX: the header byte 0x80 + address, then the direction code; speed 0 stops.
        Assert.Equal("8111", new DTRX(1).command_pantilt(8, 5));
        Assert.Equal("8119", new DTRX(1).command_pantilt(8, 0));
        // LILIN: address and two data bytes, no checksum; zero speed stops with data 0xff.
        Assert.Equal(6, new LILIN(2).command_pantilt(4, 4).Length);
        Assert.EndsWith("ff", new LILIN(2).command_pantilt(4, 0));
        // Panasonic 850: the frame ends with ETX.
        Assert.EndsWith("03", new Panas850(1).command_pantilt(6, 4));
    }

    [Fact]
    public void TheLoginDigestIsDatedInTheGregorianCalendarWhateverTheCulture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
        try
        {
            var header = Proxy<object>.BuildSecurityHeader(new System.Net.NetworkCredential("admin", "admin"), new System.DateTime(2024, 5, 6, 7, 8, 9, 10, DateTimeKind.Utc));
            Assert.Equal("2024-05-06T07:08:09.010Z", header.Descendants().Single(e => e.Name.LocalName == "Created").Value);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AFreeAddressScanTakesCloseAddressesOfOneSubnet()
    {
        // A prefix off the byte boundary, and a /16 range crossing into the next third octet.
        _ = new ScanFreeIpCommand(IPAddress.Parse("192.168.1.129"), IPAddress.Parse("192.168.1.140"), 25);
        _ = new ScanFreeIpCommand(IPAddress.Parse("10.0.1.250"), IPAddress.Parse("10.0.2.5"), 16);
        Assert.Throws<ArgumentException>(() => new ScanFreeIpCommand(IPAddress.Parse("10.0.1.0"), IPAddress.Parse("10.0.5.0"), 16));
        Assert.Throws<ArgumentException>(() => new ScanFreeIpCommand(IPAddress.Parse("192.168.1.100"), IPAddress.Parse("192.168.1.140"), 25));
    }
}
