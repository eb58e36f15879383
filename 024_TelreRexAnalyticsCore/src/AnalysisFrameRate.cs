namespace TelreRex.Analytics.Core
{
    /// <summary>Фильтрация кадров</summary>
    public enum AnalysisFrameRate
    {
        /// <summary>
        /// Обработка будет выполняться с наивысшей частотой, с которой готов SDK.
        /// </summary>
        Auto,

        /// <summary>
        /// Вычислители будут обрабатывать кадры с частотой не выше, чем частота кадров в видеопотоке.
        /// </summary>
        CameraRate,

        /// <summary>
        /// Вычислители будут обрабатывать кадры с заданной частотой. Частота будет ограничена значениями камеры и вычислителя.
        /// </summary>
        UseFps
    }
}
