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
}
