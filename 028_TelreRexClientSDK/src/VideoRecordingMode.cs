namespace TelreRex.Client.SDK;

/// <summary>
/// Возможные режимы записи изображения с камеры
/// </summary>
public enum VideoRecordingMode {
    Disabled = 0,
    OneFramePerMinute,
    TenFramesPerMinute,
    KeysFrames,
    AllFrames
}
