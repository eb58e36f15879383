namespace TelreRex.Exporter.Codec.Models;

/// <summary>
/// The sound of an audio stream as its first decoded block shows it.
/// </summary>
public sealed record AudioParameter(int SampleRate, int Channels);
