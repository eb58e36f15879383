using System.Drawing;

using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public class SafetyDetectorSettings : DetectorSettings
{
    /// <summary>
    /// Минимальный размер человека (в процентах)
    /// </summary>
    public SizeF MinHumanSize
    {
        get => _minHumanSize;
        // Both sides are checked against the 0 to 1 range, so sizes are fractions of the frame:
        // 0.05 means 5%.
        set { _minHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f); }
    }
    private SizeF _minHumanSize;

    /// <summary>
    /// Максимальный размер человека (в процентах)
    /// </summary>
    public SizeF MaxHumanSize
    {
        get => _maxHumanSize;
        set { _maxHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f); }
    }
    private SizeF _maxHumanSize;

    public BodyPart Parts { get; set; }

    /// <summary>
    /// Время реакции
    /// </summary>
    public TimeSpan ReactionTime { get; set; }

    /// <summary>
    /// Зоны безопасности
    /// </summary>
    [NotNull]
    public IReadOnlyList<Polygon> SafetyZones { get; set; }

    /// <summary>
    /// Данные зоны обрабатывать по движению или только вместе с человеком
    /// </summary>
    public bool UseMotion { get; set; }

    /// <summary>
    /// Классификатор для детектора безопасности или распознавания жестов
    /// </summary>
    public int Classifier { get; set; }

    /// <summary>
    /// Зона движения
    /// </summary>
    [NotNull]
    public IReadOnlyList<Polygon> MotionZones { get; set; }
    public SafetyDetectorSettings()
    {
        // Defaults keep the minimum below the maximum on both axes (0.05 < 0.2, 0.1 < 0.4); the
        // setters check only the range, not this order.
        MinHumanSize = new SizeF(0.05f, 0.1f);
        MaxHumanSize = new SizeF(0.2f, 0.4f);
        Parts = BodyPart.Body;
        ReactionTime = TimeSpan.FromSeconds(2.0);
        UseMotion = true;
        // Empty lists rather than null, to honour the NotNull contract on both zone properties.
        SafetyZones = [];
        MotionZones = [];
    }
}
