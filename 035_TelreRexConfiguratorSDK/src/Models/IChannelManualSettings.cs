/*
 * Editable manual settings for a channel, tied to a server version and a base camera model. Most
 * values are nullable, and many come with an AreXTheSame flag, an IsXSupported flag or a list of
 * possible values. CopyFrom, SetModelToUnknowOnvif and GrabPropertiesFrom refill the values from a
 * model description, an unknown ONVIF model, or ONVIF settings.
 */
using TelreRex.IPCamsDesc;

namespace TelreRex.Configurator.SDK.Models;

public interface IChannelManualSettings : ISettings
{
    DominationVersion ServerVersion { get; }
    CameraModelDescription BaseModel { get; }
    bool IsMJpegSupported { get; }
    bool CanUseMJpeg { get; }
    bool? UseMJpeg { get; set; }

    /// <summary>
    /// The explicit public modifier on these interface members is legal and changes nothing.
    /// </summary>
    public string Url1 { get; set; }
    public string Url2 { get; set; }

    public bool AreUrl1TheSame { get; }
    public bool AreUrl2TheSame { get; }

    public IReadOnlyList<IPCamURLDescription> PossibleUrls1 { get; }
    public IReadOnlyList<IPCamURLDescription> PossibleUrls2 { get; }

    bool IsSecondStreamSupported { get; }
    bool? IsSecondaryStreamEnabled { get; set; }

    /// <summary>
    /// bool arrays list the allowed values for the bidirectional audio and TCP options.
    /// </summary>
    bool[] BidirectionalAudioPossibleValues { get; }
    bool IsBidirectionalAudioSupported { get; }
    bool? IsBidirectionalAudioEnabled { get; set; }

    int? PortRTSP { get; set; }
    bool IsPortForAudioRequired { get; }
    int? PortForAudio { get; set; }
    int? PortForDetector { get; set; }
    int? PortOnvif { get; set; }

    bool ArePortRTSPTheSame { get; }
    bool ArePortForAudioTheSame { get; }
    bool ArePortForDetectorTheSame { get; }
    bool ArePortOnvifTheSame { get; }

    bool[] UseTCPPossibleValues { get; }
    bool? UseTCP { get; set; }

    int? Timeout { get; set; }
    bool AreTimeoutTheSame { get; }

    bool IsAudioSupported { get; }
    bool? IsAudioEnabled { get; set; }

    bool IsPTZSupported { get; }
    bool? IsPTZEnabled { get; set; }

    /// <summary>
    /// The maximum pin counts are read-only, while NumInPins and NumOutPins are nullable and
    /// settable.
    /// </summary>
    int InPinsMaxCount { get; }
    int OutPinsMaxCount { get; }
    int? NumInPins { get; set; }
    int? NumOutPins { get; set; }

    /// <summary>
    /// Nullable and read-only here, unlike IVideoChannel.IsOnvif, which is a plain bool.
    /// </summary>
    bool? IsOnvif { get; }

    /// <summary>
    /// Credentials go out through the setCredentials callback instead of being stored on these
    /// settings.
    /// </summary>
    void CopyFrom(CameraModelDescription cameraModel, Action<Credential> setCredentials);
    void SetModelToUnknowOnvif();

    /// <summary>
    /// Takes ONVIF settings whose members are non-nullable, while the matching members here are
    /// nullable.
    /// </summary>
    void GrabPropertiesFrom(IChannelOnvifSettings onvifSettings);
}
