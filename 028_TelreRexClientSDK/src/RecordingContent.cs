namespace TelreRex.Client.SDK;

/// <summary>
/// Возможные типы записи
/// </summary>
[Flags]
public enum RecordingContent {
    None = 0,
    /// <summary>
    /// Прочее
    /// </summary>
    Misc = 1,
    /// <summary>
    /// Запись по расписанию (производится всегда)
    /// </summary>
    Record = 2,
    /// <summary>
    /// Запись звука по расписанию
    /// </summary>
    Audio = 4,
    /// <summary>
    /// Запись по движению (производится дополнительно и параллельно Record)
    /// </summary>
    Motion = 8,
    /// <summary>
    /// Запись по тревоге (производится дополнительно и параллельно Record)
    /// </summary>
    Alarm = 16,
    /// <summary>
    /// Резервная запись
    /// </summary>
    Backup = 32
}
