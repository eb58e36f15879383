/*
 * Settings read from an ONVIF camera: candidate stream URIs, digital inputs and relays, plus the
 * chosen URLs, flags, ports and pin counts. Unlike the manual settings, none of the values is
 * nullable.
 */
using TelreRex.Settings.Onvif;

namespace TelreRex.Configurator.SDK.Models;

public interface IChannelOnvifSettings : ISettings
{
    IReadOnlyList<StreamUriDescriptor> PossibleUrls { get; }
    IReadOnlyList<DigitalInputConfig> InPins { get; }
    IReadOnlyList<RelayConfig> OutPins { get; }

    StreamUriDescriptor Url1 { get; set; }
    StreamUriDescriptor Url2 { get; set; }

    bool IsSecondaryStreamEnabled { get; set; }
    bool IsPTZEnabled { get; set; }

    bool IsDetectorSupported { get; }
    bool IsPTZSupported { get; }

    int PortRTSP { get; set; }
    int PortHTTP { get; set; }

    bool UseTCP { get; set; }
    int Timeout { get; set; }
    int NumInPins { get; set; }
    int NumOutPins { get; set; }
}
