/*
 * Read-only bundle of inputs for rendering one channel's heat map to PNG: the background frame,
 * the heat map opacity, the control view model, the title and the legend brush. Only the frame and
 * the title are required to be non-null.
 */
using System;
using System.Windows.Media;
using TelreRex.Reports.HeatMaps.HeatMapControl;

namespace TelreRex.Reports.HeatMaps.ViewModels;

internal class HeatMapChannelReportPNGExportViewModel
{
    public ImageSource FrameImage { get; }
    public double HeatMapOpacity { get; }
    
    public HeatMapChannelReportTitleViewModel TitleViewModel { get; }
    public HeatMapControl.HeatMapControlViewModel HeatMapControlViewModel { get; }
    
    public LinearGradientBrush LegendGradientBrush { get; }

    public HeatMapChannelReportPNGExportViewModel(
        ImageSource frameImage,
        double heatMapOpacity,
        HeatMapControl.HeatMapControlViewModel heatMapControlViewModel,
        HeatMapChannelReportTitleViewModel titleViewModel,
        LinearGradientBrush legendGradientBrush)
    {
        this.FrameImage = frameImage ?? throw new ArgumentNullException(nameof(frameImage));
        // The legend brush and the heat map control view model are stored as given, null included.
        this.LegendGradientBrush = legendGradientBrush;
        this.HeatMapOpacity = heatMapOpacity;
        this.HeatMapControlViewModel = heatMapControlViewModel;
        TitleViewModel
            = titleViewModel ?? throw new ArgumentNullException(nameof(titleViewModel));
    }
}
