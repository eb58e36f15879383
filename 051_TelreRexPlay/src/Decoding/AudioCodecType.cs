namespace TelreRex.Play.Decoding;

/// <summary>
/// Explicit byte values. Unknown is 255, outside the codec range 0 to 10.
/// </summary>
public enum AudioCodecType : byte
{
    GSM = 0,
    G711U = 1,
    G711A = 2,
    G726_16k = 3,
    G726_24k = 4,
    G726_32k = 5,
    G726_40k = 6,
    G729 = 7,
    PCM = 8,
    AAC = 9,
    MPA = 10,
    Unknown = 255,
    // The client's microphone recorder (031) names raw samples so.
    Pcm = PCM,
    PCM_LE = PCM,
    // The export adapter's (031) names: G.711 by its laws, G.726 by its bits a sample.
    Ulaw = G711U,
    Alaw = G711A,
    G726_2 = G726_16k,
    G726_3 = G726_24k,
    G726_4 = G726_32k,
    G726_5 = G726_40k,
    G722 = 11,
    G711_MODIFED = 12,
    Empty = 13,
    // ConfigGUI's (012) names: MPEG audio of each layer, G.726 at its common 32 kbit/s.
    G711ULaw = G711U,
    G726 = G726_32k,
    Raw = PCM,
    Mpeg1Layer2 = MPA,
    Mpeg1Layer3 = MPA,
    Mpeg2Layer3 = MPA,
    ACC = AAC,
    MPEG4AAC = AAC,
    ADPCM = 14,
    WMA = 15,
}
