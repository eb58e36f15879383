namespace TelreRex.Analytics.SDK;

/// <summary>
/// Pairs a detector type with the drawable settings used for it.
/// </summary>
public class AnalyticsDetectorsSettings
{
	/// <summary>
	/// Тип детектора
	/// </summary>
	public AnalyticsDetectorType Type { get; set; }

	/// <summary>
	/// Настройки детектора
	/// </summary>
	public DrawableDetectorSettings DetectorSettings { get; set; }
}
