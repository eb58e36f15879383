using System.Drawing;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Plate recognition of the PlateCore engine for the country groups it is licensed for.
/// </summary>
public class AutoPlateCoreDetectorSettings : DetectorSettings
{
    private SizeF _minPlateSize = new SizeF(0.08f, 0.04f);
    private SizeF _maxPlateSize = new SizeF(0.42f, 0.18f);

    public CountryGroups CountryGroups { get; set; } = CountryGroups.Russia;

    public SizeF MinPlateSize
    {
        get => _minPlateSize;
        set => _minPlateSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
    }

    public SizeF MaxPlateSize
    {
        get => _maxPlateSize;
        set => _maxPlateSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
    }

    public ModeFilter Mode { get; set; } = ModeFilter.ModeEnterOnce;

    /// <summary>
    /// Seconds between two events of one plate.
    /// </summary>
    public int MinEventsPeriod { get; set; }

    public RectangleF Roi { get; set; } = RectangleF.Empty;
}
