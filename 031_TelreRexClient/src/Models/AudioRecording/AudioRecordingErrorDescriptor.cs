using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.AudioRecording;

/// <summary>
/// Recording the operator's microphone to a camera failed; the text says why.
/// </summary>
public class AudioRecordingErrorDescriptor(string message) : ErrorDescriptor(message);
