// The stand-in camera's settings, held in memory (part of the ONVIF camera stand-in).
using System.Xml.Linq;

namespace OnvifCamera;

record Protocol(string Name, bool Enabled, int[] Ports);

sealed class CameraState
{
    static readonly XNamespace Tt = CameraServer.Tt;

    public string Address = "127.0.0.1";
    public int Prefix = 8;
    public bool Dhcp;
    public bool IPv4Enabled = true;
    public List<Protocol> Protocols = [new("HTTP", true, [80]), new("HTTPS", false, [443]), new("RTSP", true, [554])];
    public Dictionary<string, string> Presets = new() { ["Preset_1"] = "Gate" };
    public int LastPreset = 1;
    public string Position = "home";
    public Dictionary<string, XElement> Tours = new();
    public int LastTour;

    public List<XElement> Encoders =
    [
        Encoder("VideoEncoder_1", "H264", 1920, 1080, 4096, new XElement(Tt + "H264", new XElement(Tt + "GovLength", 25), new XElement(Tt + "H264Profile", "Main"))),
        Encoder("VideoEncoder_2", "JPEG", 640, 480, 1024, null)
    ];

    public XElement Imaging = new(Tt + "ImagingSettings",
        new XElement(Tt + "Brightness", 50), new XElement(Tt + "Contrast", 50), new XElement(Tt + "IrCutFilter", "AUTO"));

    static XElement Encoder(string token, string encoding, int width, int height, int bitrate, XElement? codec) =>
        new(Tt + "VideoEncoderConfiguration", new XAttribute("token", token),
            new XElement(Tt + "Name", token), new XElement(Tt + "UseCount", 1), new XElement(Tt + "Encoding", encoding),
            new XElement(Tt + "Resolution", new XElement(Tt + "Width", width), new XElement(Tt + "Height", height)),
            new XElement(Tt + "Quality", 5),
            new XElement(Tt + "RateControl", new XElement(Tt + "FrameRateLimit", 25), new XElement(Tt + "EncodingInterval", 1), new XElement(Tt + "BitrateLimit", bitrate)),
            codec,
            new XElement(Tt + "Multicast", new XElement(Tt + "Address", new XElement(Tt + "Type", "IPv4"), new XElement(Tt + "IPv4Address", "0.0.0.0")),
                new XElement(Tt + "Port", 0), new XElement(Tt + "TTL", 1), new XElement(Tt + "AutoStart", false)),
            new XElement(Tt + "SessionTimeout", "PT60S"));
}
