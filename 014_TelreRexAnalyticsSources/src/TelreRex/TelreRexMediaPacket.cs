namespace TelreRex.Analytics.Sources.TelreRex;

/// <summary>
/// A video frame of the archive with the sound blocks that came before it, since the previous frame.
/// </summary>
public record TelreRexMediaPacket(TelreRexImage Frame, IReadOnlyList<TelreRexAudio> AudioPackets);
