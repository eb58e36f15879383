namespace TelreRex.Exporter.Codec.MediaMuxer;

/// <summary>
/// The AAC track of an export: its sample rate and channel count.
/// </summary>
public sealed record Fmp4AudioTrackParameters(int SampleRate, int Channels);
