namespace TelreRex.Client.SDK;

/// <summary>
/// Возможные режимы записи изображения с камеры
/// </summary>
public enum VideoRecordingMode {
    Disabled = 0,
    OneFramePerMinute,
    TenFramesPerMinute,
    KeysFrames,
    AllFrames,
    // The client's names: off, on (every frame), and the archive recording that an external system asks for.
    Off = Disabled,
    On = AllFrames,
    Archive = AllFrames
}
