using TelreRex.Client.Models;

namespace TelreRex.Client;

/// <summary>
/// The client's general options, kept in the user profile (027's UserProfileAppOptions); the stored
/// section implements it too, so the values are copied between the two with AppOptionsEx.CopyTo.
/// </summary>
public interface IAppOptions
{
    bool UseSafeRender { get; set; }
    bool ShowFrameSourceStatistic { get; set; }
    bool ShowFps { get; set; }
    bool ShowResolution { get; set; }
    bool ShowDelayPlot { get; set; }
    bool ShowFrameStatistic { get; set; }
    bool UseUniqueCellDecoders { get; set; }
    PathsSettings Paths { get; set; }
    MeasurementUnitsSettings MeasurementUnits { get; set; }
    ImageFormat FileFormat { get; set; }
    bool BetaFeaturesEnabled { get; set; }
    bool IsTopmost { get; set; }
    bool DrawTitlesOnSnapshot { get; set; }
    bool AdvancedWidgetSettings { get; set; }
    bool IncludeTestEvents { get; set; }
    DateTime NextGuaranteeConfirmationDateShow { get; set; }
    string LastVersion { get; set; }
}
