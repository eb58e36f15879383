using System.ComponentModel;

namespace TelreRex.Analytics.SDK.Types
{
    /// <summary>
    /// Numeric values follow declaration order, and LicenseInfo uses these values as dictionary
    /// keys, so inserting or reordering members changes those keys.
    /// </summary>
    public enum AnalyticsDetectorType
    {
        /// <summary>
        /// Детектор движения
        /// </summary>
        [Description("Детектор движения")]
        Motion,

        /// <summary>
        /// Оставленные предметы
        /// </summary>
        [Description("Оставленные предметы")]
        ObjectLeft,

        /// <summary>
        /// Пропавшие предметы
        /// </summary>
        [Description("Пропавшие предметы")]
        ObjectRemoved,

        /// <summary>
        /// Пересечение линий
        /// </summary>
        [Description("Пересечение линий")]
        CrossLine,

        /// <summary>
        /// Пересечение периметра
        /// </summary>
        [Description("Пересечение периметра")]
        Intrusion,

        /// <summary>
        /// Определение лиц
        /// </summary>
        [Description("Определение лиц")]
        Face,

        /// <summary>
        /// Тепловая карта
        /// </summary>
        [Description("Тепловая карта")]
        Heatmap,

        /// <summary>
        /// Детектор саботажа
        /// </summary>
        [Description("Детектор саботажа")]
        Sabotage,

        /// <summary>
        /// Подсчёт посетителей
        /// </summary>
        [Description("Подсчёт посетителей")]
        Counter,

        /// <summary>
        /// Детектор огня
        /// </summary>
        [Description("Детектор огня")]
        Fire,

        /// <summary>
        /// Детектор дыма
        /// </summary>
        [Description("Детектор дыма")]
        Smoke
    }
}
