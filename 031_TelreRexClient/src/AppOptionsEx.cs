/*
 * Copies option values from one IAppOptions object onto another through the interface setters,
 * reading the source only.
 */
namespace TelreRex.Client;

public static class AppOptionsEx
{
	/// <summary>
	/// Each value is assigned as is and nothing is cloned, so a property holding an object leaves
	/// both options sharing that object afterwards; any dst property not listed here keeps its old
	/// value.
	/// </summary>
	public static void CopyTo(this IAppOptions src, IAppOptions dst)
	{
		dst.Paths                               = src.Paths;
		dst.MeasurementUnits                    = src.MeasurementUnits;
		dst.UseSafeRender                       = src.UseSafeRender;
		dst.ShowFrameSourceStatistic            = src.ShowFrameSourceStatistic;
		dst.ShowFps                             = src.ShowFps;
		dst.ShowResolution                      = src.ShowResolution;
		dst.ShowDelayPlot                       = src.ShowDelayPlot;
		dst.ShowFrameStatistic                  = src.ShowFrameStatistic;
		dst.UseUniqueCellDecoders               = src.UseUniqueCellDecoders;
		dst.BetaFeaturesEnabled                 = src.BetaFeaturesEnabled;
		dst.IsTopmost                           = src.IsTopmost;
		dst.DrawTitlesOnSnapshot                = src.DrawTitlesOnSnapshot;
		dst.AdvancedWidgetSettings              = src.AdvancedWidgetSettings;
		dst.NextGuaranteeConfirmationDateShow   = src.NextGuaranteeConfirmationDateShow;
		dst.LastVersion                         = src.LastVersion;
		dst.IncludeTestEvents                   = src.IncludeTestEvents;
		dst.FileFormat                          = src.FileFormat;
	}
}
